public class ChildData { }
