<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="UserBook.aspx.cs" Inherits="TradeManage.UserBook" %>
<!DOCTYPE html>
<html>
<head><title>UserBook</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
