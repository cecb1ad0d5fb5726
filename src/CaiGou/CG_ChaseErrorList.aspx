<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseErrorList.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseErrorList" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseErrorList</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
