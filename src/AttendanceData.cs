/*
 * One attendance day (table EAAttendance): its day number and reward, an amount of gold or god
 * stones, or RewardValue of the item RewardID.
 */
public class AttendanceData : Nullable
{
    public int id { get; protected set; }
    public RewardType rewardType { get; protected set; }
    public int RewardID { get; protected set; }
    public int RewardValue { get; protected set; }

    public AttendanceData(JSONObject data)
    {
        id = data.GetInt("id");
        rewardType = Util.Parse<RewardType>(data.GetString("rewardType"));
        RewardID = data.GetInt("RewardID");
        RewardValue = data.GetInt("RewardValue");
    }
}
