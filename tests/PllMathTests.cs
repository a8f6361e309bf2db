/*
 * Checks the PLL search by setting input and output MHz, running the calculation steps in order,
 * and comparing the N/M/P/Q settings and register words that result.
 */
using System.Linq;
using Xunit;

public class PllMathTests{
	/// <summary>
	/// The results are left unsorted and without register words, so callers run SortValid48Clk and
	/// GetPllCfgr themselves.
	/// </summary>
	static PllMath Calc(bool IniUseIntFlag, uint IniInHelz, uint IniOutHelz){
		PllMath stPllMath = new PllMath();
		stPllMath.SettingPllMath(IniUseIntFlag, IniInHelz, IniOutHelz);
		stPllMath.PllClkCalc();
		return stPllMath;
	}

	[Fact]
	public void PllClkCalcFindsEveryNmp(){
		PllMath stPllMath = new PllMath();
		stPllMath.InputHz = 8;
		stPllMath.OutputHz = 168;
		stPllMath.PllClkCalc();
		Assert.Equal(4u, stPllMath.ValidPllCount);
		Assert.Equal(new[] { "210/5/2", "252/6/2", "294/7/2", "336/8/2" }, stPllMath.stPllClkValid.Select(v => v.ValidPllN + "/" + v.ValidPllM + "/" + v.ValidPllP));
		// For example, 8/5*210 = 336 and 336/2 = 168.
		Assert.All(stPllMath.stPllClkValid, v => Assert.Equal(336u, v.ValidVcoOutClk));
	}

	[Fact]
	public void PllClkCalcKeepsVcoJustBelowWholeMhz(){
		PllMath stPllMath = Calc(false, 12, 72);//12.0/11*396 gives 431.99999999999994
		Assert.Equal(12u, stPllMath.ValidPllCount);
		// The VCO is expected to round to 432, not truncate to 431.
		Assert.Equal(432u, stPllMath.stPllClkValid.Single(v => v.ValidPllN == 396 && v.ValidPllM == 11 && v.ValidPllP == 6).ValidVcoOutClk);
	}

	[Fact]
	public void NoVcoInputInRangeGivesNoSettingAndLaterStepsRun(){
		PllMath stPllMath = new PllMath();
		// The search finds nothing here, yet every later step must still finish with zero counts.
		stPllMath.SettingPllMath(false, 1, 168);
		stPllMath.AutoCalcPllMath();
		Assert.Equal(0u, stPllMath.ValidPllCount);
		Assert.Equal(0u, stPllMath.Valid48ClkCount);
		Assert.Empty(stPllMath.stPllClkValid);
	}

	[Fact]
	public void Sorts48ClkFirstThenEachGroupByVco(){
		PllMath stPllMath = Calc(false, 25, 54);
		stPllMath.SortValid48Clk();
		stPllMath.SortVcoClk();
		Assert.Equal(1u, stPllMath.Valid48ClkCount);
		// The one setting with a Q comes first, since 432/9 = 48. The others follow by rising VCO,
		// 216 then 324.
		Assert.Equal(new[] { "432/25/8/9", "216/25/4/0", "324/25/6/0" }, stPllMath.stPllClkValid.Select(v => v.ValidPllN + "/" + v.ValidPllM + "/" + v.ValidPllP + "/" + v.ValidPllQ));
	}

	[Theory]
	[InlineData(false, 168u, 0x07405408u)]
	[InlineData(true, 168u, 0x07005408u)]
	[InlineData(false, 100u, 0x00403208u)]
	public void GetPllCfgrEncodesSourceAndQ(bool IniUseIntFlag, uint IniOutHelz, uint Expected){
		PllMath stPllMath = Calc(IniUseIntFlag, 8, IniOutHelz);
		stPllMath.SortValid48Clk();
		stPllMath.GetPllCfgr();
		// For 168 MHz, N 336 shifted left 6 gives 0x5400 and M 8 makes 0x5408. Q 7 sits in the top
		// byte, and only the int mode clears 0x00400000.
		Assert.Equal(Expected, stPllMath.stPllClkValid.Single(v => v.ValidPllM == 8 && v.ValidPllP == 2).ValidPllCfgr);
	}

	[Fact]
	public void AutoCalcPllMathGivesOrderedWords(){
		PllMath stPllMath = new PllMath();
		stPllMath.SettingPllMath(false, 25, 54);
		stPllMath.AutoCalcPllMath();
		Assert.Equal(new[] { 0x09436C19u, 0x00413619u, 0x00425119u }, stPllMath.stPllClkValid.Select(v => v.ValidPllCfgr));
	}
}
