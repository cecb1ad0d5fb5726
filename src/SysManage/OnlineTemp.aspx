<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OnlineTemp.aspx.cs" Inherits="TradeManage.SysManage.OnlineTemp" %>
<!DOCTYPE html>
<html>
<head><title>OnlineTemp</title></head>
<body>
</body>
</html>
