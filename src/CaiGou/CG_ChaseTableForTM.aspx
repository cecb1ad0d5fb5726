<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseTableForTM.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseTableForTM" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseTableForTM</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
