<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WebForm1.aspx.cs" Inherits="TradeManage.DingDan.WebForm1" %>
<!DOCTYPE html>
<html>
<head><title>WebForm1</title></head>
<body>
</body>
</html>
