<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="_17Track.aspx.cs" Inherits="TradeManage._17Track" %>
<!DOCTYPE html>
<html>
<head><title>_17Track</title></head>
<body>
<form id="form1" runat="server"><asp:Button ID="Button1" runat="server" Text="Button1" OnClick="Button1_Click" /></form>
</body>
</html>
