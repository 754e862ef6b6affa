public static class WordHelper { }
