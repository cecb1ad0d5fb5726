<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Supplier.aspx.cs" Inherits="TradeManage.SysManage.Supplier" %>
<!DOCTYPE html>
<html>
<head><title>Supplier</title></head>
<body>
</body>
</html>
