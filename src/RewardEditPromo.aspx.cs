/*
 * Loads one reward-point setting, chosen by the KeyID query value, into an edit form, lists the
 * products attached to it, and writes edits or product removals back to MySQL. Page_Load opens the
 * connection in objConn on every request. On the first request it fills both drop-downs before
 * setRewardToForm runs, because the form code selects their items by index. ViewState carries the
 * setting ID and the reward type between postbacks for the update and delete handlers. Messages
 * and browser code are held in the public script and scriptRadio strings, and OnUnload closes the
 * connection at the end of each request.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Globalization;
using MySql.Data.MySqlClient;

public partial class RewardEditPromo : System.Web.UI.Page
{
    /// <summary>
    /// Holds the JavaScript alert built by the handlers, sometimes followed by a reload. Each
    /// handler overwrites it, and only the delete handler registers it as a startup script in this
    /// class.
    /// </summary>
    public string script = "";
    /// <summary>
    /// Browser code that ticks the active or inactive radio and then calls ShowProduct. The delete
    /// handler appends to it with +=, so it can grow within one request.
    /// </summary>
    public string scriptRadio = "";
    /// <summary>
    /// Replaced by EstablishConnection in every Page_Load and closed in OnUnload, so one connection
    /// serves all queries of a request.
    /// </summary>
    MySqlConnection objConn = new MySqlConnection();
    POSMySQL.POSControl.CDBUtil objDB = new POSMySQL.POSControl.CDBUtil();

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing language defaults to 2, which picks the Thai text in every lang branch on this
        // page; any other value gives English.
        if (Session["LangID"] == null)
        {
            Session["LangID"] = 2;
        }
        int lang = Convert.ToInt32(Session["LangID"]);
        setLbTheme(lang);
        // Opened before the IsPostBack check because the postback handlers also query through
        // objConn.
        objConn = objDB.EstablishConnection();

        if (!IsPostBack)
        {

            // Without a KeyID nothing is loaded, RewardID stays unset, and the update button is
            // switched off below.
            if (Request.QueryString["KeyID"] != null && Request.QueryString["KeyID"] != "")
            {
                string KeyID = Request.QueryString["KeyID"];
                // Both lists must be bound before setRewardToForm, which sets their SelectedIndex.
                getDdlRewardType();
                getDdlRoundingUpType();
                DataTable Dt = getDetailReward(KeyID);
                if (Dt.Rows.Count > 0)
                {
                    // Kept in ViewState because the reward type list is disabled on the form;
                    // bntUpdate_Click writes this stored value back to PointBaseOn unchanged.
                    ViewState["typeReward"] = Dt.Rows[0]["BaseOnID"].ToString();
                    ViewState["RewardID"] = Dt.Rows[0]["RewardSettingID"].ToString();
                    setRewardToForm(Dt);
                }
            }
            // The button is enabled only when the lookup found a live row. An unknown or deleted
            // KeyID leaves the form empty and the button off.
            bntUpdate.Enabled = ViewState["RewardID"] != null;
        }
    }

    /// <summary>
    /// Runs on every request, before the IsPostBack check, so labels and grid headers follow the
    /// session language on postbacks too. Only grid columns 1 to 5 are renamed; column 0 keeps its
    /// markup header.
    /// </summary>
    protected void setLbTheme(int lang)
    {
        if (lang == 2)
        {
            lbBack.Text = "กลับหน้าหลัก";
            lbHeader.Text = "กำหนดรายการ การให้แต้มสะสม";
            Label2.Text = "ชื่อรายการ";
            Label3.Text = "เริ่ม วันที่";
            Label4.Text = "สิ้นสุด วันที่";
            Label5.Text = "ประเภทแลกแต้ม";
            Label6.Text = "ต่อราคา";
            Label7.Text = "ต่อคะแนน";
            Label8.Text = "ราคาเริ่มคำนวน";
            Label9.Text = "การปัดทศนิยม";
            Label10.Text = "หมายเหตุ";
            Label11.Text = "กำหนดสถานะ";
            Label12.Text = "ใช้งาน";
            Label13.Text = "ยกเลิก";
            bntUpdate.Text = "แก้ไขข้อมูลข้างต้น";
            lbHeader2.Text = "รายการสินค้า ที่ร่วมรายการให้แต้มสะสม";
            GvProduct.EmptyDataText = "ไม่พบข้อมูลที่ทำการค้นหา";
            GvProduct.Columns[1].HeaderText = "รหัส";
            GvProduct.Columns[2].HeaderText = "รหัส สินค้า";
            GvProduct.Columns[3].HeaderText = "กลุ่ม สินค้า";
            GvProduct.Columns[4].HeaderText = "หมวด สินค้า";
            GvProduct.Columns[5].HeaderText = "ชื่อรายการ สินค้า";
        }
        else
        {
            lbBack.Text = "Main Page";
            lbHeader.Text = "Reward Setting";
            Label2.Text = "Reward Name";
            Label3.Text = "Start Date";
            Label4.Text = "End Date";
            Label5.Text = "Reward Type";
            Label6.Text = "Per Price";
            Label7.Text = "Per Point";
            Label8.Text = "Start Calculate Price";
            Label9.Text = "Rounding Type";
            Label10.Text = "Note";
            Label11.Text = "Status";
            Label12.Text = "Enable";
            Label13.Text = "Disable";
            bntUpdate.Text = "Edit";
            lbHeader2.Text = "Reward Product List";
            GvProduct.EmptyDataText = "No data.";
            GvProduct.Columns[1].HeaderText = "ID";
            GvProduct.Columns[2].HeaderText = "Product Code";
            GvProduct.Columns[3].HeaderText = "Product Group";
            GvProduct.Columns[4].HeaderText = "Product Dept";
            GvProduct.Columns[5].HeaderText = "Product Name";
        }
    }

    /// <summary>
    /// The three items are inserted by position with values -1, 0 and 1. Values 0 and 1 match the
    /// stored IsPointRoundingUp, so setRewardToForm selects index value+1; for example, a stored 1
    /// selects index 2, Round Up.
    /// </summary>
    void getDdlRoundingUpType()
    {
        int lang = Convert.ToInt32(Session["LangID"]);

        DdlRoundingUp.DataValueField = "RoundID";
        DdlRoundingUp.DataTextField = "Description";
        DdlRoundingUp.DataBind();
        if (lang == 2)
        {
            DdlRoundingUp.Items.Insert(0, "-- กรุณาเลือกประเภท การปัดทศนิยม --");
            DdlRoundingUp.Items[0].Value = "-1";
            DdlRoundingUp.Items.Insert(1, "ปัดทศนิยมลง");
            DdlRoundingUp.Items[1].Value = "0";
            DdlRoundingUp.Items.Insert(2, "ปัดทศนิยมขึ้น");
            DdlRoundingUp.Items[2].Value = "1";
        }
        else
        {
            DdlRoundingUp.Items.Insert(0, "-- Select Rounding Type --");
            DdlRoundingUp.Items[0].Value = "-1";
            DdlRoundingUp.Items.Insert(1, "Round Down");
            DdlRoundingUp.Items[1].Value = "0";
            DdlRoundingUp.Items.Insert(2, "Round Up");
            DdlRoundingUp.Items[2].Value = "1";
        }
    }

    /// <summary>
    /// The placeholder with value -1 is inserted at index 0 after binding, which shifts every bound
    /// row down by one position.
    /// </summary>
    void getDdlRewardType()
    {
        int lang = Convert.ToInt32(Session["LangID"]);

        DdlReward.DataSource = objDB.List("select BaseOnID,Description from rewardpointbaseon", objConn);
        DdlReward.DataTextField = "Description";
        DdlReward.DataValueField = "BaseOnID";
        DdlReward.DataBind();

        if (lang == 2)
        {
            DdlReward.Items.Insert(0, "-- กรุณาเลือกประเภท Reward --");
            DdlReward.Items[0].Value = "-1";
        }
        else
        {
            DdlReward.Items.Insert(0, "-- Select Reward Type --");
            DdlReward.Items[0].Value = "-1";
        }
    }

    /// <summary>
    /// Only rows with Deleted = 0 are returned. KeyID is escaped and quoted, and the result has one
    /// row or none.
    /// </summary>
    DataTable getDetailReward(string KeyID)
    {
        string strQuery = "select  RewardName ,t1.Description ";
        strQuery += " ,t1.RewardSettingID ,CalculateIncludeServiceCharge  \r\n";
        strQuery += " ,t4.BaseOnID ,t4.Description ,StartPointTime ,EndPointTime,Activated  \r\n";
        strQuery += " ,CalculatePrice,PerPoint,StartPriceForCalculatePoint,IsPointRoundingUp  \r\n";
        strQuery += " from rewardpointsetting t1  \r\n";
        strQuery += " left join rewardpointbaseon t4 on t1.PointBaseOn = t4.BaseOnID  \r\n";
        strQuery += " where t1.Deleted = 0 and t1.RewardSettingID = '" + MySqlHelper.EscapeString(KeyID) + "'";
        return objDB.List(strQuery, objConn);
    }

    /// <summary>
    /// Copies the single row into the controls. Numbers get two decimals and group separators, so
    /// 1234.5 shows as "1,234.50". Dates are written as dd/MM/yyyy, a form that ckDataFrom's
    /// d/M/yyyy pattern accepts.
    /// </summary>
    void setRewardToForm(DataTable dtData)
    {
        txtName.Text = dtData.Rows[0]["RewardName"].ToString();
        txtPoint.Text = string.Format("{0:#,##0.00}", dtData.Rows[0]["PerPoint"]);
        txtPerPrice.Text = string.Format("{0:#,##0.00}", dtData.Rows[0]["CalculatePrice"]);
        txtStartPrice.Text = string.Format("{0:#,##0.00}", dtData.Rows[0]["StartPriceForCalculatePoint"]);
        TxtStartDate.Text = Convert.ToDateTime(dtData.Rows[0]["StartPointTime"]).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        // A null end time converts to an empty string and leaves the end date blank, which
        // bntUpdate_Click saves as null.
        if (dtData.Rows[0]["EndPointTime"].ToString() != "")
        {
            txtEndDate.Text = Convert.ToDateTime(dtData.Rows[0]["EndPointTime"]).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }
        // Index 0 is the placeholder, so BaseOnID n selects the n-th bound row. The list is then
        // disabled, so the type cannot change on this page.
        DdlReward.SelectedIndex = Convert.ToInt32(dtData.Rows[0]["BaseOnID"]);
        DdlReward.Enabled = false;
        DdlRoundingUp.SelectedIndex = Convert.ToInt32(dtData.Rows[0]["IsPointRoundingUp"]) + 1;
        if (dtData.Rows[0]["Description"].ToString() != null)
        {
            txtNote.Text = dtData.Rows[0]["Description"].ToString();
        }
        else
        {
            txtNote.Text = "";
        }
        // Activated "1" ticks the first radio and anything else the second. The choice is applied
        // in the browser through scriptRadio.
        if (dtData.Rows[0]["Activated"].ToString() == "1")
        {
            scriptRadio = "document.getElementsByName(\"ckRdoActive\")[0].checked = \"true\"; ";
        }
        else
        {
            scriptRadio = "document.getElementsByName(\"ckRdoActive\")[1].checked = \"true\"; ";
        }
        // Reads the RewardID that Page_Load stored just before calling this method.
        getGvProduct(ViewState["RewardID"].ToString());
        scriptRadio += "ShowProduct();";
    }

    /// <summary>
    /// Returns the text of cell 1, the ID column, for each ticked row in grid order. It returns an
    /// empty list when nothing is ticked.
    /// </summary>
    ArrayList checkedOrders(GridView Gv)
    {
        ArrayList checkedOrders = new ArrayList();

        foreach (GridViewRow GvRow in Gv.Rows)
        {
            if (((CheckBox)GvRow.FindControl("ckID")).Checked)
            {
                checkedOrders.Add(GvRow.Cells[1].Text);

            }
        }

        return checkedOrders;
    }

    /// <summary>
    /// A nonzero ck gives the success message and zero gives the failure message. The text is both
    /// stored in script and returned.
    /// </summary>
    public string alertText(int ck)
    {
        int lang = Convert.ToInt32(Session["LangID"]);

        if (ck != 0)
        {
            if (lang == 2)
            {
                script = "alert('ลบ รายการเรียบร้อย');";
            }
            else
            {
                script = "alert('Delete Success.');";
            }
        }
        else
        {
            if (lang == 2)
            {
                script = "alert('ไม่สามารถลบ รายการได้');";
            }
            else
            {
                script = "alert('Delete Failed.');";
            }
        }
        return script;
    }

    /// <summary>
    /// The inner join drops settings whose product no longer exists. The left joins keep products
    /// that lack a department or group, showing empty names, and the sort is by group, then
    /// department, then product name.
    /// </summary>
    void getGvProduct(string keyID)
    {

        string strQuery = "select RewardSettingID ,ProductName ,productCode,t1.ProductID,t4.ProductGroupName,t3.ProductDeptName \r\n";
        strQuery += "  from rewardpointproductsetting t1  \r\n";
        strQuery += "inner join products t2 on t1.ProductID = t2.ProductID   \r\n";
        strQuery += "left join productdept t3 on t2.productDeptid = t3.productDeptid   \r\n";
        strQuery += "left join productgroup t4 on t3.productgroupid = t4.productgroupid   \r\n";
        strQuery = strQuery + "where RewardSettingID =" + keyID;
        strQuery += " \r\n order by t4.ProductGroupName,t3.ProductDeptName,ProductName ";
        GvProduct.DataSource = objDB.List(strQuery, objConn);
        GvProduct.DataBind();
    }

    /// <summary>
    /// Checks run in a fixed order: name, point, start date, date format, then prices. The first
    /// failure sets script and returns false, and true is returned only when every check passes.
    /// </summary>
    public bool ckDataFrom()
    {
        bool check = false;
        int lang = Convert.ToInt32(Session["LangID"]);
        if (txtName.Text == "")
        {
            if (lang == 2)
            {
                script = "alert('กรุณาใส่ ชื่อรายการ');";
            }
            else
            {
                script = "alert('Please insert reward name.');";
            }
        }
        else
        {
            try
            {
                double tmpPoint = Convert.ToDouble(txtPoint.Text);
                if (tmpPoint <= 0)
                {
                    if (lang == 2)
                    {
                        script = "alert('กรุณากำหนด คะแนนมากกว่า ศูนย์');";
                    }
                    else
                    {
                        script = "alert('Please insert point more than 0.');";
                    }
                }
                else if (TxtStartDate.Text == "")
                {
                    if (lang == 2)
                    {
                        script = "alert('กรุณากำหนด วันที่เริ่ม');";
                    }
                    else
                    {
                        script = "alert('Please insert start date.');";
                    }
                }
                else if (!DateTime.TryParseExact(TxtStartDate.Text, "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime tmpDate) || (txtEndDate.Text != "" && !DateTime.TryParseExact(txtEndDate.Text, "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out tmpDate)))
                {
                    if (lang == 2)
                    {
                        script = "alert('กรุณากำหนด วันที่ให้ถูกต้อง');";
                    }
                    else
                    {
                        script = "alert('Invalid date.');";
                    }
                }
                else if (!double.TryParse(txtPerPrice.Text, out double tmpPrice) || !double.TryParse(txtStartPrice.Text, out tmpPrice))
                {
                    if (lang == 2)
                    {
                        script = "alert('กรุณากำหนด ราคาให้ถูกต้อง');";
                    }
                    else
                    {
                        script = "alert('Invalid price.');";
                    }
                }
                else
                {
                    check = true;
                }
            }
            catch (Exception)
            {
                if (lang == 2)
                {
                    script = "alert('กรุณากำหนด คะแนนให้ถูกต้อง');";
                }
                else
                {
                    script = "alert('Invalid point.');";
                }
            }
        }
        return check;
    }

    /// <summary>
    /// Deletes the ticked products from this setting, then stamps updateBy and UpdateDate on the
    /// parent setting row.
    /// </summary>
    protected void bntDeleteProduct_Click(object sender, EventArgs e)
    {
        ArrayList checkOrd = checkedOrders(GvProduct);

        string strQuery = "";
        int lang = Convert.ToInt32(Session["LangID"]);

        if (checkOrd.Count > 0)
        {
            // The first ID opens the IN list and each later one adds a quoted entry. For example,
            // IDs 7 and 9 give "ProductID in ('7','9')", and the closing parenthesis is added
            // after the loop.
            for (int i = 0; i < checkOrd.Count; i++)
            {
                if (strQuery == "")
                {
                    strQuery = strQuery + " Delete from rewardpointproductsetting where RewardSettingID ='" + MySqlHelper.EscapeString(Request.QueryString["KeyID"].ToString()) + "' and ProductID in ('" + checkOrd[i] + "'";
                }
                else
                {
                    strQuery = strQuery + ",'" + checkOrd[i] + "'";
                }
            }
            strQuery = strQuery + ")";

            string strQuery2 = "update rewardpointsetting set ";
            strQuery2 = strQuery2 + " updateBy = " + Session["StaffID"];
            strQuery2 = strQuery2 + " \r\n,UpdateDate = now()";
            strQuery2 = strQuery2 + " \r\n where RewardSettingID = '" + MySqlHelper.EscapeString(Request.QueryString["KeyID"].ToString()) + "'";
            // The two statements run in order. If the delete throws, the stamp is skipped; if the
            // stamp throws, the delete has already run. The grid is rebound only when both
            // succeed.
            try
            {
                objDB.sqlExecute(strQuery, objConn);
                objDB.sqlExecute(strQuery2, objConn);
                if (lang == 2)
                {
                    script = "alert('ลบ รายการเรียบร้อย');";
                }
                else
                {
                    script = "alert('Delete Success.');";
                }
                getGvProduct(ViewState["RewardID"].ToString());
                scriptRadio += "ShowProduct();";
            }
            catch (Exception ex)
            {
                if (lang == 2)
                {
                    script = "alert('ไม่สามารถทำการบันทึกได้  Error = " + ex.Message.Replace("'", "") + " ');";
                }
                else
                {
                    script = "alert('Cannot save data. Error = " + ex.Message.Replace("'", "") + " ');";
                }
            }
        }
        else
        {
            if (lang == 2)
            {
                script = "alert('กรุณาเลือกรายการที่ต้องการ มากกว่าหนึ่งรายการ');";
            }
            else
            {
                script = "alert('Please select data more than 1.');";
            }
        }

        // Registered on every path, so the success, error and nothing-selected messages all reach
        // the browser.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name", script, true);
    }


    protected void bntUpdate_Click(object sender, EventArgs e)
    {
        int lang = Convert.ToInt32(Session["LangID"]);
        if (ckDataFrom())
        {
            string strQuery = "update rewardpointsetting set ";
            strQuery = strQuery + "PointBaseOn = '" + ViewState["typeReward"].ToString() + "'\r\n";
            strQuery = strQuery + ",RewardName = '" + MySqlHelper.EscapeString(txtName.Text) + "'\r\n";
            // Day/month/year text is reformatted to year-month-day inside the { d '...' } date
            // escape. The culture is invariant, so the digits do not depend on the server's
            // culture.
            strQuery = strQuery + ",StartPointTime = { d '" + DateTime.ParseExact(TxtStartDate.Text, "d/M/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'}\r\n";
            if (txtEndDate.Text != "")
            {
                strQuery = strQuery + ",EndPointTime = { d '" + DateTime.ParseExact(txtEndDate.Text, "d/M/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'}\r\n";
            }
            else
            {
                strQuery = strQuery + ",EndPointTime = null \r\n";
            }
            strQuery = strQuery + ",CalculatePrice = '" + Convert.ToDouble(txtPerPrice.Text) + "'\r\n";
            strQuery = strQuery + ",PerPoint = '" + Convert.ToDouble(txtPoint.Text) + "'\r\n";
            strQuery = strQuery + ",StartPriceForCalculatePoint = '" + Convert.ToDouble(txtStartPrice.Text) + "'\r\n";
            // Takes the selected value, which is -1 if the placeholder is still chosen, because
            // ckDataFrom does not check this list.
            strQuery = strQuery + ",IsPointRoundingUp = '" + MySqlHelper.EscapeString(DdlRoundingUp.SelectedItem.Value) + "'\r\n";
            strQuery = strQuery + ",Description = '" + MySqlHelper.EscapeString(txtNote.Text) + "' \r\n";
            // The posted radio value "Y" saves Activated as 1, and any other posted value saves 0.
            if (Request.Form["ckRdoActive"].ToString() == "Y")
            {
                strQuery = strQuery + ",Activated = 1 \r\n";
            }
            else
            {
                strQuery = strQuery + ",Activated = 0 \r\n";
            }
            strQuery = strQuery + ",updateBy = " + Session["StaffID"];
            strQuery = strQuery + "\r\n,UpdateDate = now()";
            strQuery = strQuery + "\r\n where RewardSettingID = '" + ViewState["RewardID"].ToString() + "'";
            try
            {
                objDB.sqlExecute(strQuery, objConn);
            }
            catch (Exception ex)
            {
                if (lang == 2)
                {
                    script = "alert('ไม่สามารถทำการบันทึกได้ Error = " + ex.Message.Replace("'", "") + " ');";
                }
                else
                {
                    script = "alert('Cannot save data. Error = " + ex.Message.Replace("'", "") + " ');";
                }
                // Returns early so a failed update keeps the error message instead of the success
                // message and reload.
                return;
            }

            // KeyID is URL-escaped for the query string and then JavaScript-encoded so it can sit
            // inside the quoted location.replace literal.
            string keyIDParam = HttpUtility.JavaScriptStringEncode(Uri.EscapeDataString(Request.QueryString["KeyID"].ToString()));
            if (lang == 2)
            {
                script = "alert('ทำการบันทึก ปรับปรุงเรียบร้อย');location.replace('RewardEditPromo.aspx?KeyID=" + keyIDParam + "');";
            }
            else
            {
                script = "alert('Save Success.');location.replace('RewardEditPromo.aspx?KeyID=" + keyIDParam + "');";
            }
        }
    }

    /// <summary>
    /// Ticks the checkbox in every row currently rendered in the grid. The next delete then removes
    /// all of those products.
    /// </summary>
    protected void LinkButtonSelectPro_Click(object sender, EventArgs e)
    {
        foreach (GridViewRow GvRow in GvProduct.Rows)
        {
            ((CheckBox)GvRow.FindControl("ckID")).Checked = true;
        }
    }
    /// <summary>
    /// Clears the checkbox in every rendered grid row, so the delete handler finds no ticked rows.
    /// </summary>
    protected void LinkButtonClearPro_Click(object sender, EventArgs e)
    {
        foreach (GridViewRow GvRow in GvProduct.Rows)
        {
            ((CheckBox)GvRow.FindControl("ckID")).Checked = false;
        }
    }
    /// <summary>
    /// The base unload runs first, and then the connection opened in Page_Load is closed once per
    /// request.
    /// </summary>
    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
        objConn.Close();
    }
}
