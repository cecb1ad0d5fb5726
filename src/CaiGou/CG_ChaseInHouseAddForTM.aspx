<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseInHouseAddForTM.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseInHouseAddForTM" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseInHouseAddForTM</title></head>
<body>
</body>
</html>
