<%-- Stand-in for the POS sign-in, which is not part of this code: puts StaffID and LangID (2 Thai, 1 English) from the query string into the session. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Session["StaffID"] = Convert.ToInt32(Request.QueryString["StaffID"]);
        Session["LangID"] = Convert.ToInt32(Request.QueryString["LangID"] ?? "2");
        Response.Write("Signed in as staff " + Session["StaffID"] + ", LangID " + Session["LangID"]);
    }
</script>
