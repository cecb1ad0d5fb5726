<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PostTrackCompare.aspx.cs" Inherits="TradeManage.CangKu.PostTrackCompare" %>
<!DOCTYPE html>
<html>
<head><title>PostTrackCompare</title></head>
<body>
</body>
</html>
