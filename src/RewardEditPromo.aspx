<%@ Page Language="C#" AutoEventWireup="true" CodeFile="RewardEditPromo.aspx.cs" Inherits="RewardEditPromo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Reward Setting</title>
    <script type="text/javascript">
        function ShowProduct() {
            document.getElementById("productPart").style.display = "block";
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <a href="javascript:history.back()"><asp:Label ID="lbBack" runat="server" /></a>
        <h2><asp:Label ID="lbHeader" runat="server" /></h2>
        <table>
            <tr><td><asp:Label ID="Label2" runat="server" /></td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label3" runat="server" /></td><td><asp:TextBox ID="TxtStartDate" runat="server" /> (dd/MM/yyyy)</td></tr>
            <tr><td><asp:Label ID="Label4" runat="server" /></td><td><asp:TextBox ID="txtEndDate" runat="server" /> (dd/MM/yyyy)</td></tr>
            <tr><td><asp:Label ID="Label5" runat="server" /></td><td><asp:DropDownList ID="DdlReward" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label6" runat="server" /></td><td><asp:TextBox ID="txtPerPrice" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label7" runat="server" /></td><td><asp:TextBox ID="txtPoint" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label8" runat="server" /></td><td><asp:TextBox ID="txtStartPrice" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label9" runat="server" /></td><td><asp:DropDownList ID="DdlRoundingUp" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label10" runat="server" /></td><td><asp:TextBox ID="txtNote" runat="server" TextMode="MultiLine" /></td></tr>
            <tr><td><asp:Label ID="Label11" runat="server" /></td><td>
                <input type="radio" name="ckRdoActive" value="Y" /><asp:Label ID="Label12" runat="server" />
                <input type="radio" name="ckRdoActive" value="N" /><asp:Label ID="Label13" runat="server" />
            </td></tr>
        </table>
        <asp:Button ID="bntUpdate" runat="server" OnClick="bntUpdate_Click" />
        <div id="productPart" style="display: none">
            <h3><asp:Label ID="lbHeader2" runat="server" /></h3>
            <asp:UpdatePanel ID="UpdatePanel1" runat="server">
                <ContentTemplate>
                    <asp:LinkButton ID="LinkButtonSelectPro" runat="server" Text="Select All" OnClick="LinkButtonSelectPro_Click" />
                    <asp:LinkButton ID="LinkButtonClearPro" runat="server" Text="Clear All" OnClick="LinkButtonClearPro_Click" />
                    <asp:GridView ID="GvProduct" runat="server" AutoGenerateColumns="false">
                        <Columns>
                            <asp:TemplateField><ItemTemplate><asp:CheckBox ID="ckID" runat="server" /></ItemTemplate></asp:TemplateField>
                            <asp:BoundField DataField="ProductID" />
                            <asp:BoundField DataField="productCode" />
                            <asp:BoundField DataField="ProductGroupName" />
                            <asp:BoundField DataField="ProductDeptName" />
                            <asp:BoundField DataField="ProductName" />
                        </Columns>
                    </asp:GridView>
                    <asp:Button ID="bntDeleteProduct" runat="server" Text="Delete" OnClick="bntDeleteProduct_Click" />
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
        <script type="text/javascript"><%= scriptRadio %><%= script %></script>
    </form>
</body>
</html>
