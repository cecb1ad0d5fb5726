<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TJ_OrderCount.aspx.cs" Inherits="TradeManage.TongJi.TJ_OrderCount" %>
<!DOCTYPE html>
<html>
<head><title>TJ_OrderCount</title></head>
<body>
</body>
</html>
