<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseAdd.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseAdd" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseAdd</title></head>
<body>
</body>
</html>
