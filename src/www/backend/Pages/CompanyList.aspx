<%@ Page Language="C#" AutoEventWireup="true" CodeFile="CompanyList.aspx.cs" Inherits="Page_CompanyList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>公司列表</title>
</head>
<body>
    <p><a href="CompanyItem.aspx">添加公司</a></p>
    <asp:Repeater ID="rptCompany" runat="server">
        <ItemTemplate>
            <p><a href='CompanyItem.aspx?CompanyID=<%# Eval("CompanyID") %>'><%# Server.HtmlEncode((string)Eval("CompanyName")) %></a></p>
        </ItemTemplate>
    </asp:Repeater>
</body>
</html>
