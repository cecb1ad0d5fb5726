<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseInHouseAdd.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseInHouseAdd" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseInHouseAdd</title></head>
<body>
</body>
</html>
