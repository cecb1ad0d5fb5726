<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CK_GoodsPostionForTM.aspx.cs" Inherits="TradeManage.CangKu.CK_GoodsPostionForTM" %>
<!DOCTYPE html>
<html>
<head><title>CK_GoodsPostionForTM</title></head>
<body>
</body>
</html>
