<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Pages.aspx.cs" Inherits="TradeManage.Pages" %>
<!DOCTYPE html>
<html>
<head><title>Pages</title></head>
<body>
</body>
</html>
