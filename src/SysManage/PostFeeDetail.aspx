<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PostFeeDetail.aspx.cs" Inherits="TradeManage.SysManage.PostFeeDetail" %>
<!DOCTYPE html>
<html>
<head><title>PostFeeDetail</title></head>
<body>
</body>
</html>
