<%@ WebHandler Language="C#" CodeBehind="UploadHandler.ashx.cs" Class="NorviTra.GlobalAshx.KindeditorUpload" %>
