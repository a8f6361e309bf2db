// Example: dotnet run --project example -- <input MHz> <output MHz> [int]
PllMath stPllMath = new PllMath();
// Only an exact third argument of "int" switches to the int mode. The first two arguments are
// parsed as unsigned MHz values, so text that is not a number makes uint.Parse throw.
stPllMath.SettingPllMath(args.Length > 2 && args[2] == "int", uint.Parse(args[0]), uint.Parse(args[1]));
// Settings must be in place before this call, which runs the search, both sorts and the register
// encoding.
stPllMath.AutoCalcPllMath();
System.Console.WriteLine("ValidPllCount {0} Valid48ClkCount {1}", stPllMath.ValidPllCount, stPllMath.Valid48ClkCount);
foreach(PllValid stPllValid in stPllMath.stPllClkValid){
	// The register word is printed as eight hex digits.
	System.Console.WriteLine("N {0} M {1} P {2} Q {3} VcoIn {4} VcoOut {5} PLLCFGR 0x{6:X8}", stPllValid.ValidPllN, stPllValid.ValidPllM, stPllValid.ValidPllP, stPllValid.ValidPllQ, stPllValid.ValidVcoInClk, stPllValid.ValidVcoOutClk, stPllValid.ValidPllCfgr);
}
