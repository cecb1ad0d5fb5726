<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShopDesc4.aspx.cs" Inherits="TradeManage.SysManage.ShopDesc4" %>
<!DOCTYPE html>
<html>
<head><title>ShopDesc4</title></head>
<body>
</body>
</html>
