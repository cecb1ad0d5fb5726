<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DD_OrderLookNew.aspx.cs" Inherits="TradeManage.DingDan.DD_OrderLookNew" %>
<!DOCTYPE html>
<html>
<head><title>DD_OrderLookNew</title></head>
<body>
</body>
</html>
