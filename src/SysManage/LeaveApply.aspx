<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LeaveApply.aspx.cs" Inherits="TradeManage.SysManage.LeaveApply" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>LeaveApply</title></head>
<body>
<asp:Label ID="Label1" runat="server"></asp:Label>
<asp:Label ID="Label2" runat="server"></asp:Label>
<asp:Label ID="Label3" runat="server"></asp:Label>
<asp:Label ID="Label6" runat="server"></asp:Label>
<asp:Label ID="Label5" runat="server"></asp:Label>
</body>
</html>
