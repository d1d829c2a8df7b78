/*
 * Holds one clan's data: common fields, banner icon settings, stats and a member roster. An
 * instance is built either from a server JSON node with short keys or as a copy of another
 * ClanInfo, and canPromote then reads the roster to check a role's member cap. The default
 * constructor leaves members null, so canPromote needs an instance made by one of the other two
 * constructors.
 */
using SimpleJSON;
using System.Collections.Generic;

[System.Serializable]
public class ClanInfo
{
    [System.Serializable]
    public class ClanMemberInfo
    {
        public string id;
        public string name;
        public int crowns;
        public int honor;
        public int level; //exp level
        public int role;
        public int donatedHousingSpace;
    }

    //common
    public string name = string.Empty;
    public string tag = string.Empty;
    public System.String description = string.Empty;
    public int reqCrowns;
    public int country;

    //head
    public int iconBannerColor;
    public int iconSymbol;
    public int iconSymbolColor;

    //stats
    public int crowns;
    public int honor;
    public int numMembers;

    //members
    public List<ClanMemberInfo> members;

    //extra
    public string id = string.Empty;

    public ClanInfo() { }

    //NOTE: Copies everything, including the list
    public ClanInfo(ClanInfo clanInfo)
    {
        name = clanInfo.name;
        tag = clanInfo.tag;
        description = clanInfo.description;
        reqCrowns = clanInfo.reqCrowns;
        country = clanInfo.country;

        iconBannerColor = clanInfo.iconBannerColor;
        iconSymbol = clanInfo.iconSymbol;
        iconSymbolColor = clanInfo.iconSymbolColor;

        crowns = clanInfo.crowns;
        honor = clanInfo.honor;
        numMembers = clanInfo.numMembers;

        id = clanInfo.id;

        // Each member entry is a new object, so editing the copy's roster leaves the source
        // untouched. A null source roster yields an empty list rather than null.
        members = new List<ClanMemberInfo>();
        if (clanInfo.members != null)
        {
            ClanMemberInfo member;
            for (int i = 0; i < clanInfo.members.Count; i++)
            {
                member = new ClanMemberInfo();
                member.id = clanInfo.members[i].id;
                member.name = clanInfo.members[i].name;
                member.crowns = clanInfo.members[i].crowns;
                member.honor = clanInfo.members[i].honor;
                member.level = clanInfo.members[i].level;
                member.role = clanInfo.members[i].role;
                member.donatedHousingSpace = clanInfo.members[i].donatedHousingSpace;
                members.Add(member);
            }
        }
    }

    public ClanInfo(JSONNode node)
    {
        // Name, tag and id are read by string cast, the description through .Value, and every
        // numeric field through AsInt.
        name = (string)node["cn"];
        tag = (string)node["ct"];
        description = node["cd"].Value;
        reqCrowns = node["crr"].AsInt;
        country = node["c"].AsInt;

        iconBannerColor = node["cbc"].AsInt;
        iconSymbol = node["cic"].AsInt;
        iconSymbolColor = node["cicc"].AsInt;

        crowns = node["ccr"].AsInt;
        honor = node["ch"].AsInt;
        numMembers = node["m"].AsInt;

        id = (string)node["ci"];

        members = new List<ClanMemberInfo>();
        ClanMemberInfo member;
        // Each roster entry becomes a new member read with its own short keys, and the list keeps
        // the server's order.
        foreach (JSONNode roster in node["roster"].AsArray)
        {
            member = new ClanMemberInfo();
            member.id = (string)roster["pid"];
            member.name = (string)roster["pn"];
            member.crowns = roster["cr"].AsInt;
            member.honor = roster["h"].AsInt;
            member.level = roster["l"].AsInt;
            member.role = roster["cro"].AsInt;
            member.donatedHousingSpace = roster["dhs"].AsInt;
            members.Add(member);
        }
    }

    /// <summary>
    /// Counts the members who already hold promoteTo and allows the promotion only while that count
    /// is below the role's MaxLimit. Example: with MaxLimit 2 and two members in that role, 2 &lt;
    /// 2 is false; with one member it is true.
    /// </summary>
    public bool canPromote(int promoteTo)
    {
        int max = ClanRoleModel.getRoleByID(promoteTo).MaxLimit;
        int current = 0;

        for (int i = 0; i < members.Count; i++)
        {
            if (members[i].role == promoteTo)
                current++;
        }

        return current < max;
    }
}
