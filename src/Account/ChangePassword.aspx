<%@ Page Title="Change Password" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ChangePassword.aspx.cs" Inherits="Test.Account.ChangePassword" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Change Password</h2>
    <asp:ChangePassword ID="ChangeUserPassword" runat="server" SuccessPageUrl="~/Account/ChangePasswordSuccess.aspx" OnChangedPassword="ChangeUserPassword_ChangedPassword" />
</asp:Content>
