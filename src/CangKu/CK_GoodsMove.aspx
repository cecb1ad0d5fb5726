<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CK_GoodsMove.aspx.cs" Inherits="TradeManage.CangKu.CK_GoodsMove" %>
<!DOCTYPE html>
<html>
<head><title>CK_GoodsMove</title></head>
<body>
</body>
</html>
