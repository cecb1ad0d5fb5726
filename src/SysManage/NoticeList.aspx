<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NoticeList.aspx.cs" Inherits="TradeManage.SysManage.NoticeList" %>
<!DOCTYPE html>
<html>
<head><title>NoticeList</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
