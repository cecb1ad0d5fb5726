<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PostAddress.aspx.cs" Inherits="TradeManage.SysManage.PostAddress" %>
<!DOCTYPE html>
<html>
<head><title>PostAddress</title></head>
<body>
</body>
</html>
