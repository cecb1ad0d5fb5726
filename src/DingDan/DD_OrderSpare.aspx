<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DD_OrderSpare.aspx.cs" Inherits="TradeManage.DingDan.DD_OrderSpare" %>
<!DOCTYPE html>
<html>
<head><title>DD_OrderSpare</title></head>
<body>
</body>
</html>
