/*
 * Builds the overview page's data as one JSON object, appended by hand into a single
 * StringBuilder. Write first sets the section titles for the chosen language. It then branches on
 * the read: a Home read adds counts, the points balance, a note and the rows in MachineList order,
 * while any other read writes the same keys blank with an empty rows array. Each row is written by
 * Row, which nests the Rush, Clock and Time objects. Every helper appends in place and the caller
 * writes the commas, so the order of the calls is the order of the output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MachineSpeed.Core;

/// <summary>The overview panel as a webview page: the words and numbers it shows.</summary>
public static class OverviewView
{
    public static string Write(MachineRead read, ViewSettings settings)
    {
        // Every helper below appends into this same builder, so a new field needs its own comma
        // written before it.
        var json = new StringBuilder("{");
        var zh = settings.IsChinese;
        Field(json, "title", OverviewTexts.Title.Pick(zh));
        json.Append(',');
        Field(json, "pointsLabel", OverviewTexts.PointsLabel.Pick(zh));
        json.Append(',');
        Field(json, "needsTitle", OverviewTexts.NeedsSection.Pick(zh));
        json.Append(',');
        Field(json, "workingTitle", OverviewTexts.WorkingSection.Pick(zh));
        json.Append(',');
        Field(json, "idleTitle", OverviewTexts.IdleSection.Pick(zh));
        json.Append(',');
        Field(json, "toClose", OverviewTexts.ToClose.Pick(zh));

        // Only a Home read has rows and points; the else branch writes the same keys, so the page
        // always gets one shape.
        if (read is MachineRead.Home home)
        {
            var needs = MachineList.Count(home.Rows, MachineGroup.Needs);
            json.Append(',');
            // Zero machines gives an empty string, not a missing key; with three rows and one in
            // the Needs group, atHome is said with 3 and needYou with 1.
            Field(json, "atHome", home.Rows.Count == 0 ? "" : OverviewTexts.AtHome.Say(zh, home.Rows.Count));
            json.Append(',');
            Field(json, "needYou", needs == 0 ? "" : OverviewTexts.NeedYou.Say(zh, needs));
            json.Append(',');
            // No balance read yet: the points are left empty.
            Field(json, "points", home.Points?.ToString(CultureInfo.InvariantCulture) ?? "");
            json.Append(',');
            // The note is set only when there are no rows at all.
            Field(json, "note", home.Rows.Count == 0 ? OverviewTexts.Empty.Pick(zh) : "");
            json.Append(",\"rows\":[");
            // Every row is given the same points value, so all rush prices are judged against one
            // balance.
            Join(json, MachineList.Ordered(home.Rows), row => Row(json, row, home.Points, settings));
            json.Append(']');
        }
        else
        {
            // These fixed empty values are written as raw JSON, ending in a comma because note
            // follows.
            json.Append(",\"atHome\":\"\",\"needYou\":\"\",\"points\":\"\",");
            // Away gets its own note; any other read that is not Home shows NoGame.
            Field(json, "note", (read is MachineRead.Away ? OverviewTexts.Away : OverviewTexts.NoGame).Pick(zh));
            json.Append(",\"rows\":[]");
        }

        return json.Append('}').ToString();
    }

    // Kind and id together identify a row.
    public static string Key(MachineRow row)
        => MachineKinds.Key(row.Kind) + "|" + row.Id.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Writes one row object; key repeats kind and id joined by a bar, so the page can match a row
    /// without reading both.
    /// </summary>
    private static void Row(StringBuilder json, MachineRow row, int? points, ViewSettings settings)
    {
        var zh = settings.IsChinese;
        json.Append('{');
        Field(json, "key", Key(row));
        json.Append(',');
        Field(json, "kind", MachineKinds.Key(row.Kind));
        json.Append(',');
        Field(json, "id", row.Id.ToString(CultureInfo.InvariantCulture));
        json.Append(',');
        Field(json, "name", OverviewTexts.Name(row, zh));
        json.Append(',');
        Field(json, "product", OverviewTexts.Product(row.Contents, zh));
        json.Append(',');
        // State and group are enum names in lower case, so a member named Working reaches the page
        // as "working", and renaming a member changes the page's value.
        Field(json, "state", row.State.ToString().ToLowerInvariant());
        json.Append(',');
        Field(json, "stateText", OverviewTexts.State(row, zh));
        json.Append(',');
        Field(json, "group", MachineList.Group(row).ToString().ToLowerInvariant());
        json.Append(',');
        Field(json, "icon", row.Icon);
        json.Append(',');
        Field(json, "hint", OverviewTexts.Hint(row, zh));
        json.Append(",\"progress\":");
        // Progress is a JSON number, not a string, with at most three decimals: 0.12345 becomes
        // 0.123 and 1 becomes 1; no progress writes null.
        json.Append(row.Progress?.ToString("0.###", CultureInfo.InvariantCulture) ?? "null");
        json.Append(",\"time\":");
        // The times depend on settings.NowSeconds, so the same row gives different text at each
        // call.
        Clock(json, OverviewTexts.Clock(row, settings.NowSeconds, settings.IsFinishClock, zh));
        json.Append(",\"rush\":");
        Rush(json, row, points, settings);
        json.Append(',');
        // Collecting.Can decides the label; when it says no, the field is an empty string.
        Field(json, "collect", Collecting.Can(row) ? OverviewTexts.CollectLabel.Pick(zh) : "");
        json.Append('}');
    }

    /// <summary>
    /// Without a balance, RushCost.Plan is never called and the result is null.
    /// </summary>
    private static void Rush(StringBuilder json, MachineRow row, int? points, ViewSettings settings)
    {
        var zh = settings.IsChinese;
        // No balance read yet: no button.
        var plan = points is int have ? RushCost.Plan(row, have, settings.RushPointsPerHour) : new RushPlan.NotRushable();
        switch (plan)
        {
            case RushPlan.Affordable a:
                RushButton(json, OverviewTexts.RushLabel.Pick(zh), a.Cost, true, OverviewTexts.RushTip.Say(zh, a.Cost), "");
                break;
            // The button still shows its price but is not pressable; the tip and the short reason
            // both get the cost and the points.
            case RushPlan.TooFew t:
                RushButton(json, OverviewTexts.RushLabel.Pick(zh), t.Cost, false,
                    OverviewTexts.RushTooFewTip.Say(zh, t.Cost, t.Points), OverviewTexts.RushTooFewShort.Say(zh, t.Cost, t.Points));
                break;
            // This covers NotRushable, so no button object is written.
            default:
                json.Append("null");
                break;
        }
    }

    private static void RushButton(StringBuilder json, string label, int cost, bool isPressable, string tip, string why)
    {
        json.Append('{');
        Field(json, "label", label);
        json.Append(',');
        Field(json, "cost", cost.ToString(CultureInfo.InvariantCulture));
        // ok is a JSON boolean literal, not a quoted string.
        json.Append(",\"ok\":").Append(isPressable ? "true" : "false").Append(',');
        Field(json, "tip", tip);
        json.Append(',');
        Field(json, "why", why);
        json.Append('}');
    }

    // Each time is a value beside the word for what it means.
    private static void Clock(StringBuilder json, RowClock? clock)
    {
        // A missing clock writes null; otherwise main is always written and other may be null.
        if (clock is not { } c)
        {
            json.Append("null");
            return;
        }
        json.Append("{\"main\":");
        Time(json, c.Main);
        json.Append(",\"other\":");
        if (c.Other is { } other)
        {
            Time(json, other);
        }
        else
        {
            json.Append("null");
        }
        json.Append('}');
    }

    private static void Time(StringBuilder json, TimeText time)
    {
        json.Append('{');
        Field(json, "value", time.Value);
        json.Append(',');
        Field(json, "word", time.Word);
        json.Append('}');
    }

    private static void Field(StringBuilder json, string name, string value)
        => json.Append('"').Append(name).Append("\":").Append(JsText.Literal(value));

    /// <summary>
    /// A comma goes only between items, so zero items leave the array empty and one item gets no
    /// comma.
    /// </summary>
    private static void Join<T>(StringBuilder json, IEnumerable<T> items, Action<T> write)
    {
        var first = true;
        foreach (var item in items)
        {
            if (!first) json.Append(',');
            first = false;
            write(item);
        }
    }
}
