<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseTable.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseTable" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseTable</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
