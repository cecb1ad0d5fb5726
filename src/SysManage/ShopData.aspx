<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShopData.aspx.cs" Inherits="TradeManage.SysManage.ShopData" %>
<!DOCTYPE html>
<html>
<head><title>ShopData</title></head>
<body>
</body>
</html>
