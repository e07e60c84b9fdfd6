// Host entry point (filled in by the host change).
public static class Program { public static void Main() { } }
