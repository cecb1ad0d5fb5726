<%@ WebHandler Language="C#" CodeBehind="UploadifyCheck.ashx.cs" Class="NorviTra.GlobalAshx.UploadifyCheck" %>
