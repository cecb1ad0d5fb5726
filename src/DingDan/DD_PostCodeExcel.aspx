<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DD_PostCodeExcel.aspx.cs" Inherits="TradeManage.DingDan.DD_PostCodeExcel" %>
<!DOCTYPE html>
<html>
<head><title>DD_PostCodeExcel</title></head>
<body>
</body>
</html>
