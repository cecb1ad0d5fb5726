<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseForTM.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseForTM" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseForTM</title></head>
<body>
</body>
</html>
