<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseInHouse.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseInHouse" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseInHouse</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
