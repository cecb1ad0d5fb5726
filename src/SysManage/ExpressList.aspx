<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExpressList.aspx.cs" Inherits="TradeManage.SysManage.ExpressList" %>
<!DOCTYPE html>
<html>
<head><title>ExpressList</title></head>
<body>
</body>
</html>
