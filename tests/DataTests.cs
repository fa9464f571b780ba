// The game's own rules (tables read from TSV, enum parsing) and the
// data tables the title loads.
using System;
using System.Globalization;
using System.Linq;
using Xunit;

public class DataTests
{
	[Fact]
	public void TsvTextIsReadThroughDataTableIntoRows()
	{
		try
		{
			AttendanceTable.Datas.Clear();
			new AttendanceTable().LoadText("id\trewardType\tRewardID\tRewardValue\n1\tGodStone\t0\t5\n2\tItem\t8\t3\n");
			Assert.Equal(2, AttendanceTable.Datas.Count);
			Assert.Equal(RewardType.GodStone, AttendanceTable.GetData(1).rewardType);
			Assert.Equal(8, AttendanceTable.GetData(2).RewardID);
			Assert.Equal(3, AttendanceTable.GetData(2).RewardValue);
			Assert.Null(AttendanceTable.GetData(3));
			Assert.Throws<Exception>(() => new AttendanceTable().LoadText("id\trewardType\n1\tGold\t0\n"));
		}
		finally
		{
			AttendanceTable.Datas.Clear();
			if (EAAnimalTable.Datas.Count > 0) new AttendanceTable().loadDatas();
		}
	}

	[Fact]
	public void TableTextBecomesJsonKeepingEachCell()
	{
		JSONObject tsv = new JSONObject("{\"t\":" + JSONObject.TsvToJson("id\tshown\trate\tnote\n7\tTRUE\t.5\tNaN") + "}").GetJSONList("t")[0];
		Assert.True(tsv.GetBoolean("shown"));
		Assert.Equal(new[] { "7", ".5", "NaN" }, new[] { tsv.GetString("id", "none"), tsv.GetString("rate"), tsv.GetString("note") });
		JSONObject csv = new JSONObject("{\"t\":" + JSONObject.CsvToJson("name,shown,text\n\"Kim, J\",False,\"say \"\"hi\"\"\"") + "}").GetJSONList("t")[0];
		Assert.Equal(new[] { "Kim, J", "say \"hi\"" }, new[] { csv.GetString("name"), csv.GetString("text") });
		Assert.False(csv.GetBoolean("shown", true));
	}

	[Fact]
	public void UtilParsesEnumsAndDrawsWithinBounds()
	{
		Assert.Equal(EAAnimalData.UnitType.Reptile, Util.Parse<EAAnimalData.UnitType>("Reptile"));
		Assert.ThrowsAny<ArgumentException>(() => Util.Parse<RewardType>("Nothing"));
		int[] drawn = Enumerable.Range(0, 200).Select(i => Util.Rand(0, 1)).Distinct().OrderBy(i => i).ToArray();
		Assert.Equal(new[] { 0, 1 }, drawn);
		int[] shuffled = Util.Shuffle(Enumerable.Range(0, 10).ToArray());
		Assert.Equal(Enumerable.Range(0, 10), shuffled.OrderBy(i => i));
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Util.MD5("abc"));
		Assert.Equal("A\u00e9", Util.GetUTF16Encoding("A\\u00e9"));
	}

	[Fact]
	public void SecureValuesReadBackWholeAndPassTheCheckTurnedOnAfterThem()
	{
		Assert.Equal(3000000000u, new SGuard.CSecureVar<uint>(3000000000u).Get());
		Assert.Equal((ushort)40000, new SGuard.CSecureVar<ushort>(40000).Get());
		Assert.Equal('\uAC00', new SGuard.CSecureVar<char>('\uAC00').Get());
		Assert.Equal((sbyte)-5, new SGuard.CSecureVar<sbyte>(-5).Get());
		SGuard.CSecureVar<int> early = new SGuard.CSecureVar<int>(7);
		Type notify = typeof(SGuard.CSecureVarBase).Assembly.GetType("SGuard.NotifyEvent");
		int alarms = 0;
		Action alarm = () => alarms++;
		notify.GetMethod("SetCallback").Invoke(null, new object[] { Delegate.CreateDelegate(notify.GetNestedType("CallbackFalsificationNotify"), alarm.Target, alarm.Method) });
		try
		{
			Assert.Equal(7, early.Get());
			Assert.Equal(0, alarms);
		}
		finally { notify.GetField("bEnable").SetValue(null, false); }
	}

	[Fact]
	public void TitleLoadsEveryTable()
	{
		TestGame.NewGame();
		Assert.Equal(2, EAAnimalTable.GetRandomAnimal(2).Grade);
		Assert.NotNull(EAEnchantProbabilityTable.GetData(30));
		Assert.Equal(EAAnimalData.UnitType.Reptile, EAItemTable.GetData(EAItemTable.GetItemID(EAAnimalData.UnitType.Reptile)).unitType);
		Assert.NotNull(EATierTable.GetDataWithScore(150));
		Assert.NotNull(EAShopTable.GetData(1));
		Assert.NotNull(EAIncompatibleTable.GetData(EAAnimalData.UnitType.Mammal));
		Assert.NotNull(EADungeonTable.GetData(51));
		Assert.NotNull(EATowerTable.GetData(1));
		Assert.Equal(5, EAParceOutTable.GetDataWithGrade(5).AnimalGrade);
		Assert.NotNull(TutorialTable.GetData(1));
		Assert.NotEmpty(EAAchievementTable.Datas);
		Assert.Equal(EAGiftBoxData.GiftType.Fixed, EAGiftBoxTable.GetData(1).giftType);
		Assert.NotNull(EAGiftBoxTable.GetRandomData());
		foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
			Assert.NotNull(EARaidBossTable.GetData(day.ToString()));
		foreach (EASkillData.SkillType type in new[] { EASkillData.SkillType.Freeze, EASkillData.SkillType.Breathe })
			Assert.NotNull(EASkillTable.GetData(type));
		Assert.NotNull(EAFruitItemTable.RandomFruitItemData());
		Assert.Equal(30, AttendanceTable.Datas.Count);
		Assert.Equal(5, EAAdvancementTable.Datas[0].AnimalIDs.Length);
		Assert.NotEqual("QuitGameTitle", LangPack.Get("QuitGameTitle"));

		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a device whose decimal separator is a comma
		try
		{
			EAFruitItemTable.Datas.Clear();
			new EAFruitItemTable().loadDatas();
			EAParceOutTable.Datas.Clear();
			new EAParceOutTable().loadDatas();
		}
		finally { CultureInfo.CurrentCulture = culture; }
		Assert.Equal(0.02f, EAFruitItemTable.GetData(1).MinValue[0]);
		Assert.Equal(0.05f, EAParceOutTable.GetDataWithGrade(1).itemRates[2]);
	}
}
