<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PostFeeList.aspx.cs" Inherits="TradeManage.SysManage.PostFeeList" %>
<!DOCTYPE html>
<html>
<head><title>PostFeeList</title></head>
<body>
</body>
</html>
