<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseLook.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseLook" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseLook</title></head>
<body>
</body>
</html>
