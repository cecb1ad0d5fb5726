<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NoticeLook.aspx.cs" Inherits="TradeManage.SysManage.NoticeLook" %>
<!DOCTYPE html>
<html>
<head><title>NoticeLook</title></head>
<body>
</body>
</html>
