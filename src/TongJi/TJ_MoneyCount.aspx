<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TJ_MoneyCount.aspx.cs" Inherits="TradeManage.TongJi.TJ_MoneyCount" %>
<!DOCTYPE html>
<html>
<head><title>TJ_MoneyCount</title></head>
<body>
</body>
</html>
