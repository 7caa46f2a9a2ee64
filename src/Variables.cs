public static class Variables
{
    // The stop the level is at and the passenger being carried, both counted from 0.
    public static int stopNumber;
    public static int passengerNumber;
}
