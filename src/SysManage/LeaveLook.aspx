<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LeaveLook.aspx.cs" Inherits="TradeManage.SysManage.LeaveLook" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>LeaveLook</title></head>
<body>
<asp:Label ID="Label3" runat="server"></asp:Label>
<asp:Label ID="Label4" runat="server"></asp:Label>
<asp:Label ID="Label5" runat="server"></asp:Label>
<asp:Label ID="Label8" runat="server"></asp:Label>
<asp:Label ID="Label7" runat="server"></asp:Label>
</body>
</html>
