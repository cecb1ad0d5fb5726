<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DD_ScanOrderSure.aspx.cs" Inherits="TradeManage.DingDan.DD_ScanOrderSure" %>
<!DOCTYPE html>
<html>
<head><title>DD_ScanOrderSure</title></head>
<body>
</body>
</html>
