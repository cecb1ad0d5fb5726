<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Ceshi.aspx.cs" Inherits="TradeManage.Ceshi" %>
<!DOCTYPE html>
<html>
<head><title>Ceshi</title></head>
<body>
</body>
</html>
