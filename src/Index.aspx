<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Index.aspx.cs" Inherits="TradeManage.Index" %>
<!DOCTYPE html>
<html>
<head><title>Index</title></head>
<body>
<input type="hidden" id="HidUserName" runat="server" />
</body>
</html>
