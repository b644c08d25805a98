namespace GoogleMobileAds.Api
{
    // Gender is used in specifying demographic information for an AdRequest.
    public enum Gender
    {
        // Denotes the gender is not specified.
        Unknown,

        // Denotes a male gender.
        Male,

        // Denotes a female.
        Female
    }
}
