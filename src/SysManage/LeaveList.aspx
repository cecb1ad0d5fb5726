<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LeaveList.aspx.cs" Inherits="TradeManage.SysManage.LeaveList" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>LeaveList</title></head>
<body>
</body>
</html>
