public class TaskData { public static TaskData Instance; }
