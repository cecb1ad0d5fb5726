<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DD_PostCodeBack.aspx.cs" Inherits="TradeManage.DingDan.DD_PostCodeBack" %>
<!DOCTYPE html>
<html>
<head><title>DD_PostCodeBack</title></head>
<body>
</body>
</html>
