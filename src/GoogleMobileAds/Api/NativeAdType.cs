namespace GoogleMobileAds.Api {
    // The types of allowed native ad templates. These types should match
    // the enum types in INativeAdFactory.java
    public enum NativeAdType {
        /// <summary>
        /// CustomTemplate is the only type, with value 0.
        /// </summary>
        CustomTemplate,
    }
}
