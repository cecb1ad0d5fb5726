<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_PostImport.aspx.cs" Inherits="TradeManage.CaiGou.CG_PostImport" %>
<!DOCTYPE html>
<html>
<head><title>CG_PostImport</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
