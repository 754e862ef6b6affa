public class BuildingProject { }
