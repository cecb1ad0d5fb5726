<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DD_OrderStateChange.aspx.cs" Inherits="TradeManage.DingDan.DD_OrderStateChange" %>
<!DOCTYPE html>
<html>
<head><title>DD_OrderStateChange</title></head>
<body>
</body>
</html>
