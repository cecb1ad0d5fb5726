<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TJ_OrderLoan.aspx.cs" Inherits="TradeManage.TongJi.TJ_OrderLoan" %>
<!DOCTYPE html>
<html>
<head><title>TJ_OrderLoan</title></head>
<body>
</body>
</html>
