<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TJ_SaleMoney.aspx.cs" Inherits="TradeManage.TongJi.TJ_SaleMoney" %>
<!DOCTYPE html>
<html>
<head><title>TJ_SaleMoney</title></head>
<body>
</body>
</html>
