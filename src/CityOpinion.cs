public class CityOpinion { }
