<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_ChaseLookForTM.aspx.cs" Inherits="TradeManage.CaiGou.CG_ChaseLookForTM" %>
<!DOCTYPE html>
<html>
<head><title>CG_ChaseLookForTM</title></head>
<body>
</body>
</html>
