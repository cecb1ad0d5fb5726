<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseInHouseEdit.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseInHouseEdit" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseInHouseEdit</title></head>
<body>
</body>
</html>
