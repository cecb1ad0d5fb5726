<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShopDesc2.aspx.cs" Inherits="TradeManage.SysManage.ShopDesc2" %>
<!DOCTYPE html>
<html>
<head><title>ShopDesc2</title></head>
<body>
</body>
</html>
