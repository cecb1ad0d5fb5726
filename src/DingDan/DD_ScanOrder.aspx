<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DD_ScanOrder.aspx.cs" Inherits="TradeManage.DingDan.DD_ScanOrder" %>
<!DOCTYPE html>
<html>
<head><title>DD_ScanOrder</title></head>
<body>
</body>
</html>
