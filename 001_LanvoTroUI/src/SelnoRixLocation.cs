/*
 * A location reading that App stores and sends with heartbeats. Every measurement is nullable
 * except Timestamp, which stays 0 until set, and the two-argument constructor fills only latitude
 * and longitude.
 */
namespace LanvoTro.UI {

    public class SelnoRixLocation
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? Accuracy { get; set; }
        public double? Altitude { get; set; }
        public double? VerticalAccuracy { get; set; }
        public double? Speed { get; set; }
        public double? Heading { get; set; }
        public double Timestamp {get; set;}

        public SelnoRixLocation()
        {
            
        }

        public SelnoRixLocation(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
