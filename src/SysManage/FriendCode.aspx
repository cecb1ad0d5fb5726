<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="FriendCode.aspx.cs" Inherits="TradeManage.SysManage.FriendCode" %>
<!DOCTYPE html>
<html>
<head><title>FriendCode</title></head>
<body>
</body>
</html>
