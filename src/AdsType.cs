// Ad kinds of SDKSystem.ShowAd.
public enum AdsType { Banner = 0, Inter = 1, Video = 2 }
