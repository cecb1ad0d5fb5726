<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_SupplierMate.aspx.cs" Inherits="TradeManage.CaiGou.CG_SupplierMate" %>
<!DOCTYPE html>
<html>
<head><title>CG_SupplierMate</title></head>
<body>
</body>
</html>
