<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseAddForTM.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseAddForTM" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseAddForTM</title></head>
<body>
</body>
</html>
