<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShopDesc1.aspx.cs" Inherits="TradeManage.SysManage.ShopDesc1" %>
<!DOCTYPE html>
<html>
<head><title>ShopDesc1</title></head>
<body>
</body>
</html>
