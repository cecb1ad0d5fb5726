<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseInHouseForTM.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseInHouseForTM" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseInHouseForTM</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
