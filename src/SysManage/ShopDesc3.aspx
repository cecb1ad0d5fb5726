<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShopDesc3.aspx.cs" Inherits="TradeManage.SysManage.ShopDesc3" %>
<!DOCTYPE html>
<html>
<head><title>ShopDesc3</title></head>
<body>
</body>
</html>
