<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CK_GoodsPostion.aspx.cs" Inherits="TradeManage.CangKu.CK_GoodsPostion" %>
<!DOCTYPE html>
<html>
<head><title>CK_GoodsPostion</title></head>
<body>
</body>
</html>
