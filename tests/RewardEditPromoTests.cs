/*
 * Tests the reward edit page over HTTP with one cookie-keeping client, so each request runs in the
 * session opened by the sign-in stub. Fields rebuilds the form a browser would post from returned
 * html, and Post overlays the changes and submits it. PanelPostBack sends an UpdatePanel partial
 * postback and turns the delta answer back into html that Fields can read. Through these helpers
 * the tests check the shown values, the validation alerts, saving, product deletion, and
 * select-all and clear-all.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// Drives the site that `run.sh test` serves, as a browser does, signed in through stubs/SignIn.aspx.
public class RewardEditPromoTests
{
    const string Site = "http://127.0.0.1:8080";
    /// <summary>
    /// The shared cookie container is what keeps the sign-in session across every later Open, Post
    /// and PanelPostBack call.
    /// </summary>
    readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

    async Task<string> Open(int keyID, int lang = 1)
    {
        // Signing in again on each open sets the language, and LangID=2 gives the Thai labels.
        await client.GetStringAsync(Site + "/stubs/SignIn.aspx?StaffID=5&LangID=" + lang);
        return await client.GetStringAsync(Site + "/src/RewardEditPromo.aspx?KeyID=" + keyID);
    }

    // The fields a browser posts from the page: hidden and text inputs, checked boxes, textareas, enabled selects.
    static Dictionary<string, string> Fields(string html)
    {
        var f = new Dictionary<string, string>();
        // A missing attribute gives "", because a failed match's group value is empty.
        string Attr(string tag, string name) => Regex.Match(tag, " " + name + "=\"([^\"]*)\"").Groups[1].Value;
        foreach (Match m in Regex.Matches(html, "<input [^>]*>"))
        {
            string type = Attr(m.Value, "type");
            if (type == "hidden" || type == "text") f[Attr(m.Value, "name")] = WebUtility.HtmlDecode(Attr(m.Value, "value"));
            // Unchecked boxes are left out, as a browser leaves them out.
            if (type == "checkbox" && m.Value.Contains("checked=")) f[Attr(m.Value, "name")] = "on";
        }
        // The optional line break after the opening tag is dropped, as browsers drop it from a
        // textarea's value.
        foreach (Match m in Regex.Matches(html, "<textarea [^>]*name=\"([^\"]+)\"[^>]*>\r?\n?([^<]*)</textarea>"))
            f[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        // A select whose disabled attribute follows its name is skipped, because browsers don't
        // post disabled controls, and the value comes from its option marked selected="selected".
        foreach (Match m in Regex.Matches(html, "<select name=\"([^\"]+)\"(?! disabled)[^>]*>.*?selected=\"selected\" value=\"([^\"]*)\"", RegexOptions.Singleline))
            f[m.Groups[1].Value] = m.Groups[2].Value;
        return f;
    }

    async Task<string> Post(int keyID, Dictionary<string, string> form, Dictionary<string, string> change)
    {
        // The changes are written into the caller's dictionary itself.
        foreach (var c in change) form[c.Key] = c.Value;
        var response = await client.PostAsync(Site + "/src/RewardEditPromo.aspx?KeyID=" + keyID, new FormUrlEncodedContent(form));
        return await response.Content.ReadAsStringAsync();
    }

    // An UpdatePanel postback; its answer (a delta) is turned back into the panel's html and hidden inputs.
    // html is the page as the browser holds it: the first answer with what later postbacks changed after it.
    async Task<string> PanelPostBack(int keyID, string html, string target, params string[] more)
    {
        // "UpdatePanel1|target" names the panel and the control that caused the postback, and
        // __ASYNCPOST marks it as partial.
        var change = new Dictionary<string, string> { ["ScriptManager1"] = "UpdatePanel1|" + target, ["__ASYNCPOST"] = "true" };
        // Link buttons post through __EVENTTARGET, and any other target is sent as a submit button
        // whose value is "Delete".
        if (target.StartsWith("LinkButton")) change["__EVENTTARGET"] = target; else change[target] = "Delete";
        // Each extra name is posted as a checked checkbox.
        foreach (string name in more) change[name] = "on";
        // The header is removed right after the post, so later opens get full pages.
        client.DefaultRequestHeaders.Add("X-MicrosoftAjax", "Delta=true");
        string delta = await Post(keyID, Fields(html), change);
        client.DefaultRequestHeaders.Remove("X-MicrosoftAjax");
        var page = new StringBuilder();
        // Each delta record is length|type|id|content|. For "5|updatePanel|UpdatePanel1|abcde|",
        // content is "abcde" and i moves on by 1+11+12+3+5+1=33, which is the whole record.
        for (int i = 0; i < delta.Length;)
        {
            // Splitting into only 4 parts keeps any '|' inside the content in head[3], and the
            // length then cuts the content out.
            string[] head = delta.Substring(i).Split('|', 4);
            int length = int.Parse(head[0]);
            string content = head[3].Substring(0, length);
            // Hidden fields such as a new view state become hidden inputs so the next Fields call
            // posts them, and other records are appended as they are.
            page.Append(head[1] == "hiddenField" ? "<input type=\"hidden\" name=\"" + head[2] + "\" value=\"" + WebUtility.HtmlEncode(content) + "\" />" : content);
            i += head[0].Length + head[1].Length + head[2].Length + 3 + length + 1;
        }
        return page.ToString();
    }

    /// <summary>
    /// Finds the checkbox name in the grid row whose sixth cell is the product, after a number cell
    /// and three word cells, and gives "" when there is no such row.
    /// </summary>
    static string CheckBoxOf(string html, string product) =>
        Regex.Match(html, "name=\"([^\"]+)\" /></td><td>\\d+</td><td>\\w+</td><td>\\w+</td><td>\\w+</td><td>" + product + "<").Groups[1].Value;

    [Fact]
    public async Task OpenReward_ShowsItsValuesAndProducts_InEnglishOrThai()
    {
        string html = await Open(1);
        Assert.Contains("<span id=\"Label2\">Reward Name</span>", html);
        foreach (string value in new[] { "value=\"Coffee Month\"", "value=\"05/01/2026\"", "value=\"28/02/2026\"", "value=\"100.00\"", "value=\"1.00\"", "value=\"50.00\"" })
            Assert.Contains(value, html);
        // The disabled reward-type list is not posted by Fields.
        Assert.Contains("<select name=\"DdlReward\" disabled=\"disabled\"", html);
        Assert.Contains("<option selected=\"selected\" value=\"2\">Product price</option>", html);
        Assert.Contains("<option selected=\"selected\" value=\"1\">Round Up</option>", html);
        Assert.Contains("Points on coffee and bakery</textarea>", html);
        Assert.Contains("getElementsByName(\"ckRdoActive\")[0].checked", html);
        foreach (string product in new[] { "Espresso", "Latte", "Croissant" })
            Assert.NotEqual("", CheckBoxOf(html, product));
        // LangID 2 turns the same label into Thai.
        Assert.Contains("<span id=\"Label2\">ชื่อรายการ</span>", await Open(1, 2));
    }

    [Fact]
    public async Task OpenWithoutAReward_ShowsTheFormWithEditDisabled()
    {
        await Open(1);
        // With no KeyID, or with an unknown one, the form still renders, but the Edit button is
        // disabled.
        foreach (string query in new[] { "", "?KeyID=999" })
            Assert.Contains("value=\"Edit\" disabled=\"disabled\" id=\"bntUpdate\"", await client.GetStringAsync(Site + "/src/RewardEditPromo.aspx" + query));
    }

    [Fact]
    public async Task SaveEdits_AreReadBackAfterTheReload()
    {
        var form = Fields(await Open(2));
        // Reward 1 becomes the session's last-opened reward, yet the save below must still reach
        // reward 2, and the last assert checks that reward 1 is unchanged.
        await Open(1); // another reward, opened in another tab of the same session
        string saved = await Post(2, form, new Dictionary<string, string>
        {
            ["txtName"] = "Member Points Plus", ["TxtStartDate"] = "05/02/2026", ["txtEndDate"] = "31/12/2026",
            ["txtPoint"] = "4", ["ckRdoActive"] = "Y", ["bntUpdate"] = "Edit",
        });
        Assert.Contains("alert('Save Success.');location.replace('RewardEditPromo.aspx?KeyID=2')", saved);
        string html = await Open(2);
        // The posted point "4" reads back formatted as "4.00".
        foreach (string value in new[] { "value=\"Member Points Plus\"", "value=\"05/02/2026\"", "value=\"31/12/2026\"", "value=\"4.00\"" })
            Assert.Contains(value, html);
        Assert.Contains("getElementsByName(\"ckRdoActive\")[0].checked", html);
        Assert.Contains("value=\"Coffee Month\"", await Open(1));
    }

    [Theory]
    [InlineData("txtName", "", "Please insert reward name.")]
    [InlineData("txtPoint", "0", "Please insert point more than 0.")]
    [InlineData("txtPoint", "many", "Invalid point.")]
    [InlineData("TxtStartDate", "", "Please insert start date.")]
    [InlineData("txtEndDate", "31/02/2026", "Invalid date.")]
    [InlineData("txtPerPrice", "", "Invalid price.")]
    public async Task SaveEdits_WithAFormFault_AlertsAndSavesNothing(string field, string value, string message)
    {
        string answer = await Post(1, Fields(await Open(1)), new Dictionary<string, string>
        {
            [field] = value, ["txtNote"] = "not to be saved", ["ckRdoActive"] = "N", ["bntUpdate"] = "Edit",
        });
        Assert.Contains("alert('" + message + "');</script>", answer);
        Assert.DoesNotContain("not to be saved", await Open(1));
    }

    [Fact]
    public async Task DeleteCheckedProducts_RemovesThemAndKeepsTheRest()
    {
        string html = await Open(2);
        string answer = await PanelPostBack(2, html, "bntDeleteProduct", CheckBoxOf(html, "Muffin"));
        // The success alert must appear exactly once.
        Assert.Single(Regex.Matches(answer, "alert\\('Delete Success.'\\)"));
        html = await Open(2);
        Assert.Equal("", CheckBoxOf(html, "Muffin"));
        Assert.NotEqual("", CheckBoxOf(html, "Latte"));
    }

    [Fact]
    public async Task DeleteWithNothingChecked_AsksForASelection()
    {
        // No box is checked, so the page must refuse and keep every product.
        string answer = await PanelPostBack(1, await Open(1), "bntDeleteProduct");
        Assert.Contains("alert('Please select data more than 1.')", answer);
        Assert.NotEqual("", CheckBoxOf(await Open(1), "Espresso"));
    }

    [Fact]
    public async Task SelectAllThenClearAll_ChecksAndClearsTheBoxes()
    {
        string html = await Open(1);
        string selected = await PanelPostBack(1, html, "LinkButtonSelectPro");
        // Reward 1 has three products, so three boxes come back checked.
        Assert.Equal(3, Regex.Matches(selected, "<input [^>]*type=\"checkbox\"[^>]*checked=\"checked\"").Count);
        // Appending the delta puts its hidden inputs after the old ones, so in Fields the newer
        // view state overwrites the older.
        string cleared = await PanelPostBack(1, html + selected, "LinkButtonClearPro");
        // The three boxes are still there, but none is checked.
        Assert.Equal(3, Regex.Matches(cleared, "type=\"checkbox\"").Count);
        Assert.DoesNotContain("checked=", cleared);
    }
}
