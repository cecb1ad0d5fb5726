<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="weixin_api.aspx.cs" Inherits="TradeManage.WeiXin.weixin_api" %>
<!DOCTYPE html>
<html>
<head><title>weixin_api</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
