<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShopAdd.aspx.cs" Inherits="TradeManage.SysManage.ShopAdd" %>
<!DOCTYPE html>
<html>
<head><title>ShopAdd</title></head>
<body>
</body>
</html>
