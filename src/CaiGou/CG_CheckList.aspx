<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_CheckList.aspx.cs" Inherits="TradeManage.CaiGou.CG_CheckList" %>
<!DOCTYPE html>
<html>
<head><title>CG_CheckList</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
