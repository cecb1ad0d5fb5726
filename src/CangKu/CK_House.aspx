<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CK_House.aspx.cs" Inherits="TradeManage.CangKu.CK_House" %>
<!DOCTYPE html>
<html>
<head><title>CK_House</title></head>
<body>
</body>
</html>
