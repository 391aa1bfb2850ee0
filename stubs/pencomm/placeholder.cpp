// Stand-in for PenCommSdk.dll: see pens.h.
