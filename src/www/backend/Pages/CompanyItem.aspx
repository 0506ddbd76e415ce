<%@ Page Language="C#" AutoEventWireup="true" CodeFile="CompanyItem.aspx.cs" Inherits="Page_CompanyItem" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>公司信息</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <p>公司名称：<asp:TextBox ID="txtCompanyName" runat="server" /></p>
        <p>微博：<asp:TextBox ID="txtWeibo" runat="server" /></p>
        <p>公司介绍：<asp:TextBox ID="txtDescription" runat="server" TextMode="MultiLine" Rows="5" /></p>
        <p>目标描述：<asp:TextBox ID="txtGoalDesc" runat="server" TextMode="MultiLine" Rows="5" /></p>
        <p>奖励描述：<asp:TextBox ID="txtRewardDesc" runat="server" TextMode="MultiLine" Rows="5" /></p>
        <p>Banner图片：<asp:FileUpload ID="fuBanner" runat="server" /><asp:Button ID="btnUploadBanner" runat="server" Text="上传" OnClick="btnUploadBanner_Click" /></p>
        <p>Logo图片：<asp:FileUpload ID="fuLogo" runat="server" /><asp:Button ID="btnLogo" runat="server" Text="上传" OnClick="btnLogo_Click" /></p>
        <p>中间广告图片：<asp:FileUpload ID="fuAD" runat="server" /><asp:Button ID="btnAD" runat="server" Text="上传" OnClick="btnAD_Click" /></p>
        <p>背景图片：<asp:FileUpload ID="fuBackdrop" runat="server" /><asp:Button ID="btnBackdrop" runat="server" Text="上传" OnClick="btnBackdrop_Click" /></p>
        <p>Square Logo图片：<asp:FileUpload ID="fuSquareLogo" runat="server" /><asp:Button ID="btnSquareLogo" runat="server" Text="上传" OnClick="btnSquareLogo_Click" /></p>
        <p><asp:Button ID="btnSubmit" runat="server" Text="保存" OnClick="btnSubmit_Click" /></p>
    </form>
</body>
</html>
