<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CK_HouseMove.aspx.cs" Inherits="TradeManage.CangKu.CK_HouseMove" %>
<!DOCTYPE html>
<html>
<head><title>CK_HouseMove</title></head>
<body>
</body>
</html>
