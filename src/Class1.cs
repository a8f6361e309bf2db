/// <summary>
/// Searches PLL divider settings for a given input clock and target output clock, both in whole
/// MHz, and turns each match into a packed configuration word. PllValid holds one candidate: its N,
/// M, P and Q values, its VCO input and output clocks, and its packed word. PllMath first takes its
/// settings through SettingPllMath or the two setter properties, then AutoCalcPllMath runs four
/// steps in a fixed order. PllClkCalc fills stPllClkValid and ValidPllCnt. SortValid48Clk moves the
/// rows that can also produce 48 MHz to the front and sets the two counts that SortVcoClk and
/// GetPllCfgr read.
/// </summary>
class PllValid{
	public uint ValidPllN, ValidPllM, ValidPllP, ValidPllQ;
	public double ValidVcoInClk;
	public uint ValidVcoOutClk;
	public uint ValidPllCfgr;
	public PllValid(){
		ValidPllN = 0;
		ValidPllM = 0;
		ValidPllP = 0;
		ValidPllQ = 0;
		ValidVcoOutClk = 0;
		ValidVcoInClk = 0;
		ValidPllCfgr = 0;
	}
	/// <summary>
	/// Every field is a value type, so MemberwiseClone gives an independent copy; the sorts swap
	/// rows by cloning them.
	/// </summary>
	public PllValid PllValidClone(){//中身(プロパティ)もちゃんとコピーしてる
		return (PllValid)this.MemberwiseClone();
	}
}

class PllMath{
	private bool UseIntClkFlag;
	/// <summary>
	/// Valid48ClkCnt plus InValid48ClkCnt equals ValidPllCnt once SortValid48Clk has run, and both
	/// later steps depend on that split.
	/// </summary>
	private uint InHelz, OutHelz, ValidPllCnt, Valid48ClkCnt, InValid48ClkCnt;
//if内で使う用※publicはだめ
	private uint[] PllN, PllM, PllP, PllQ;
	public PllValid[] stPllClkValid;
	private void PllMathInit(){
		UseIntClkFlag = false;
		InHelz = 0;
		OutHelz = 0;
		ValidPllCnt = 0;
		Valid48ClkCnt = 0;
		InValid48ClkCnt = 0;
		//241＋62＋4＋12
		PllN = new uint[(432-  192+1)];
		PllM = new uint[(63-     2+1)];
		PllP = new uint[( 8-     2) /  2 + 1];
		PllQ = new uint[(15-     4+1)];
		uint LocalSetVal = 0;
		uint LocalJudge;
//PLLn配列初期化
		for(LocalJudge = 192; LocalJudge <= 432 ; LocalJudge++){
			PllN[LocalSetVal] = LocalJudge;
			LocalSetVal++;
		}

//PLLm配列初期化
		LocalSetVal = 0;
		for(LocalJudge = 2; LocalJudge <= 63 ; LocalJudge++){
			PllM[LocalSetVal] = LocalJudge;
			LocalSetVal++;
		}

//PLLp配列初期化
		PllP[0] = 2;
		PllP[1] = 4;
		PllP[2] = 6;
		PllP[3] = 8;

//PLLq配列初期化
		LocalSetVal = 0;
		for(LocalJudge = 4; LocalJudge <= 15 ; LocalJudge++){
			PllQ[LocalSetVal] = LocalJudge;
			LocalSetVal++;
		}
	}
	public uint InputHz{//分周前のクロック
		set { this.InHelz = value;}
	}
	public uint OutputHz{//演算したい48Mhzとか72Mhzとかの値
		set {this.OutHelz = value;}
	}
	public uint ValidPllCount{
		get{
			return ValidPllCnt;
		}
	}
	public uint Valid48ClkCount{//48クロックがでる数
		get{
			return Valid48ClkCnt;
		}
	}
	public PllMath(){ //コンストラクタ//変数一括初期化
		PllMathInit();
	}
	/// <summary>
	/// This sets the same fields as the InputHz and OutputHz setters, plus the flag that GetPllCfgr
	/// reads to decide on bit 22.
	/// </summary>
	public void SettingPllMath(bool IniUseIntFlag, uint IniInHelz, uint IniOutHelz){ //引数で一括設定
		this.UseIntClkFlag = IniUseIntFlag;
		this.InHelz = IniInHelz;
		this.OutHelz = IniOutHelz;
	}
	public void PllClkCalc(){//全パターン計算してみる
		PllValid[] stPllClkCand = null;

		//==========カウンタ変数==========
		uint LocalVcoClk, LocalOutClk, LocalNMPCount, LocalPcount, LocalNcount, LocalMcount;
		double LocalCalVcoInClk = 0.0;
		//==========カウンタ変数==========

		//==========確認用==========
		double LocalCalVcoInClktmp = 0.0;//trunc外し確認用
		//==========確認用==========
		LocalCalVcoInClk = 0.0;//とりあえず初期化してコンパイラ黙らせる
		LocalVcoClk = 0;
		LocalOutClk = 0;

		LocalNMPCount = 0;
		ValidPllCnt = 0;
		// Matches are gathered in a fixed scratch buffer, and the search stops once 99 have been
		// found.
		stPllClkCand = new PllValid[100];//適当に100コ以内に収まるだろう
		for(LocalNMPCount = 0;LocalNMPCount < stPllClkCand.Length; LocalNMPCount++){
			stPllClkCand[LocalNMPCount] = new PllValid();
		}

		// The inner break exits only the P loop, so this count test is what ends the N and M loops
		// at 99 matches.
		for(LocalNcount = 0;LocalNcount < PllN.Length && ValidPllCnt < (100-1); LocalNcount++){
			for(LocalMcount = 0;LocalMcount < PllM.Length && ValidPllCnt < (100-1); LocalMcount++){
				for(LocalPcount = 0;LocalPcount < PllP.Length; LocalPcount++){
					// InHelz/M is checked against 1..2 and the VCO against 192..432, and OutHelz is
					// compared directly, so all clocks here must be whole MHz.
					LocalCalVcoInClk = (double)InHelz / PllM[LocalMcount];//PLL前クロック=inputHz/m　1<=inputHz/m<=2Mhzってえ制約があるｯぽい
					// Example: InHelz=8 with M=4 gives 2.0, which passes; M=2 gives 4.0, which is
					// rejected.
					if(LocalCalVcoInClk >= 1 && LocalCalVcoInClk <= 2){//1〜2Mhzか？
						LocalCalVcoInClktmp = LocalCalVcoInClk * PllN[LocalNcount];//PLLクロック＝入力(inputHz/m)*n  Nが倍率ｯぽい
						// InHelz/M may be fractional (8/5=1.6), so the VCO clock is accepted only
						// when N times it lands within 1e-7 of an integer, as with N=270 giving
						// 432.
						if(System.Math.Abs(LocalCalVcoInClktmp - System.Math.Round(LocalCalVcoInClktmp)) <= 0.0000001){//PLLクロックを四捨五入した整数値との誤差が上下とも1e-7以下か？
							LocalVcoClk = (uint)System.Math.Round(LocalCalVcoInClktmp);
							// Requiring the VCO to divide evenly by P keeps the uint division
							// below exact. Example: 432 % 6 is 0, which gives 72 MHz.
							if(LocalVcoClk >= 192 && LocalVcoClk <= 432 && (LocalVcoClk % PllP[LocalPcount]) == 0){//VCOクロック＝入力クロック／m*n　VCOクロック＝192〜432Mhzゆえに＜制限
								LocalOutClk = LocalVcoClk / PllP[LocalPcount];//出力クロック＝VCOクロック/p(Mhz単位)
								if(LocalOutClk == OutHelz){
									stPllClkCand[ValidPllCnt].ValidPllN = PllN[LocalNcount];
									stPllClkCand[ValidPllCnt].ValidPllM = PllM[LocalMcount];
									stPllClkCand[ValidPllCnt].ValidPllP = PllP[LocalPcount];
									stPllClkCand[ValidPllCnt].ValidVcoOutClk = LocalVcoClk;
									stPllClkCand[ValidPllCnt].ValidVcoInClk = LocalCalVcoInClk;
									ValidPllCnt++;
								}
							}
						}
					}
					if(ValidPllCnt == (100-1)){//適当に100コ以内にした探索終了をループの襷に使ってる
						break;
					}
				}
			}
		}
		// The result array is sized to exactly the number of matches, so it is empty when nothing
		// matched.
		stPllClkValid = new PllValid[ValidPllCnt];
		for(LocalNMPCount = 0;LocalNMPCount < ValidPllCnt; LocalNMPCount++){
			stPllClkValid[LocalNMPCount] = new PllValid();
		}

		for(LocalNMPCount = 0;LocalNMPCount < ValidPllCnt; LocalNMPCount++){
			stPllClkValid[LocalNMPCount] = stPllClkCand[LocalNMPCount].PllValidClone();
		}
	}//全パターン計算してみる
	public void SortValid48Clk(){
		//============VCOクロック48MhzMatch検査============
		uint LocalTmpCnt, LocalCount;
		bool LocalFlag48Valid;
		PllValid LocalPllValid = null;
		LocalFlag48Valid = false;
		LocalTmpCnt = 0;
		Valid48ClkCnt = 0;
		InValid48ClkCnt = 0;

		LocalPllValid  = new PllValid();
	/////////// Valid48ClkCntでソートして48クロックだけどる(交換方式)
		for(LocalCount = 0;LocalCount < ValidPllCnt;LocalCount++){
			LocalFlag48Valid = false;
			for(LocalTmpCnt = 0; LocalTmpCnt < PllQ.Length ;LocalTmpCnt++){
				// The first Q, counting up from 4, for which VCO equals 48 times Q is chosen.
				// Example: VCO 432 gives Q=9. Only those rows get ValidPllQ set; the rest keep 0.
				if(stPllClkValid[LocalCount].ValidVcoOutClk % PllQ[LocalTmpCnt] == 0){//VCOがQで割り切れるか確認
					if((stPllClkValid[LocalCount].ValidVcoOutClk / PllQ[LocalTmpCnt]) == 48){//Qで割った値が48か確認
						stPllClkValid[LocalCount].ValidPllQ = PllQ[LocalTmpCnt];
						if(LocalCount != Valid48ClkCnt){
							LocalPllValid = stPllClkValid[LocalCount].PllValidClone();
							stPllClkValid[LocalCount] = stPllClkValid[Valid48ClkCnt].PllValidClone();
							stPllClkValid[Valid48ClkCnt] = LocalPllValid.PllValidClone();
						}
						LocalFlag48Valid = true;
						Valid48ClkCnt++;
						break;
					}
				}
			}
			if(!LocalFlag48Valid){
				InValid48ClkCnt++;
			}
		}
		//並べ変わったか確認
		System.Diagnostics.Debug.WriteLine("48clkソートしました");
	}
	/// <summary>
	/// This runs two separate selection sorts, each ordering its group by ascending VCO output
	/// clock. The 48 MHz group in front and the other rows after it stay apart.
	/// </summary>
	public void SortVcoClk(){
		//============VCOクロックマッチ検査============
		uint LocalValidCalMin, LocalValidPull48Cnt, LocalValidCpy, LocalInvalidCpy;
		PllValid LocalPllValid = null;
		LocalValidCalMin = 0;
		LocalPllValid = new PllValid();
		//============VCOクロックマッチ検査============

		//==============48ひくクロック抜粋==============
////////////Valid48ClkCnt以下で48クロックのやつら
		for(LocalValidPull48Cnt = 0; LocalValidPull48Cnt < Valid48ClkCnt; LocalValidPull48Cnt++){
			LocalValidCalMin = LocalValidPull48Cnt;
			for(LocalValidCpy = LocalValidPull48Cnt; LocalValidCpy < Valid48ClkCnt; LocalValidCpy++){
				if(stPllClkValid[LocalValidCalMin].ValidVcoOutClk > stPllClkValid[LocalValidCpy].ValidVcoOutClk){
					LocalValidCalMin = LocalValidCpy;
				}
			}
			if(LocalValidPull48Cnt != LocalValidCalMin){
				LocalPllValid = stPllClkValid[LocalValidCalMin].PllValidClone();
				stPllClkValid[LocalValidCalMin] = stPllClkValid[LocalValidPull48Cnt].PllValidClone();
				stPllClkValid[LocalValidPull48Cnt] = LocalPllValid.PllValidClone();
			}
		}
/////////////Valid48ClkCnt以上で48クロック以外のやつら
		LocalValidCalMin = Valid48ClkCnt;
		// The bounds come from the counts set by SortValid48Clk, so that method must run first.
		for(LocalValidPull48Cnt = Valid48ClkCnt; LocalValidPull48Cnt < (Valid48ClkCnt + InValid48ClkCnt); LocalValidPull48Cnt++){
			LocalValidCalMin = LocalValidPull48Cnt;
			for(LocalInvalidCpy = LocalValidPull48Cnt; LocalInvalidCpy < (Valid48ClkCnt+InValid48ClkCnt); LocalInvalidCpy++){
				if(stPllClkValid[LocalValidCalMin].ValidVcoOutClk > stPllClkValid[LocalInvalidCpy].ValidVcoOutClk){
					LocalValidCalMin = LocalInvalidCpy;
				}
			}
			if(LocalValidPull48Cnt != LocalValidCalMin){
				LocalPllValid = stPllClkValid[LocalValidCalMin].PllValidClone();
				stPllClkValid[LocalValidCalMin] = stPllClkValid[LocalValidPull48Cnt].PllValidClone();
				stPllClkValid[LocalValidPull48Cnt] = LocalPllValid.PllValidClone();
			}
		}
		//==============48ひくクロック抜粋==============
		//ちゃんと並べ変わってるか確認
		System.Diagnostics.Debug.WriteLine("Vcoソートしました");
	}
	/// <summary>
	/// Packs each row into one word: N shifted left 6, M in the low bits, P mapped 2/4/6/8 to
	/// 0/1/2/3 at bit 16, and Q at bit 24. Example: N=216, M=4, P=6, Q=9 gives 13824 | 4 |
	/// (2&lt;&lt;16) | (9&lt;&lt;24).
	/// </summary>
	public void GetPllCfgr(){
		uint LocalCount;

		for(LocalCount = 0;LocalCount < Valid48ClkCnt;LocalCount++){
			stPllClkValid[LocalCount].ValidPllCfgr = 0;
			stPllClkValid[LocalCount].ValidPllCfgr |= (stPllClkValid[LocalCount].ValidPllN << 6);
			stPllClkValid[LocalCount].ValidPllCfgr |= stPllClkValid[LocalCount].ValidPllM;
			stPllClkValid[LocalCount].ValidPllCfgr |= (((stPllClkValid[LocalCount].ValidPllP - 2) / 2) << 16);
			stPllClkValid[LocalCount].ValidPllCfgr |= (stPllClkValid[LocalCount].ValidPllQ << 24);
			// Bit 22 is set only when UseIntClkFlag is false.
			if(!UseIntClkFlag){
				stPllClkValid[LocalCount].ValidPllCfgr |= (1 << 22);
			}
		}
		// Rows without a 48 MHz Q get the same packing except for the Q field.
		for(LocalCount = Valid48ClkCnt;LocalCount < (Valid48ClkCnt + InValid48ClkCnt);LocalCount++){
			stPllClkValid[LocalCount].ValidPllCfgr = 0;
			stPllClkValid[LocalCount].ValidPllCfgr |= (stPllClkValid[LocalCount].ValidPllN << 6);
			stPllClkValid[LocalCount].ValidPllCfgr |= stPllClkValid[LocalCount].ValidPllM;
			stPllClkValid[LocalCount].ValidPllCfgr |= (((stPllClkValid[LocalCount].ValidPllP - 2) / 2) << 16);
			if(!UseIntClkFlag){
				stPllClkValid[LocalCount].ValidPllCfgr |= (1 << 22);
			}
		}
	}
	/// <summary>
	/// The order of these calls is required, because each step reads the array and counts left by
	/// the one before it.
	/// </summary>
	public void AutoCalcPllMath(){
		PllClkCalc();
		SortValid48Clk();
		SortVcoClk();
		GetPllCfgr();
		System.Diagnostics.Debug.WriteLine("ＰＬＬ演算完了");
	}
}
