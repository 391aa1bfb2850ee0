// Stand-in for afpprint_win32_dyn_2.5.0.0_20.dll (the maker's AFP print engine, not to be
// had here). Its entry points are filled by the printing work of PrinterList.cs.
