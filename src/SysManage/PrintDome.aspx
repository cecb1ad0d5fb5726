<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PrintDome.aspx.cs" Inherits="TradeManage.SysManage.PrintDome" %>
<!DOCTYPE html>
<html>
<head><title>PrintDome</title></head>
<body>
</body>
</html>
