<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LeaveCount.aspx.cs" Inherits="TradeManage.SysManage.LeaveCount" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>LeaveCount</title></head>
<body>
</body>
</html>
