namespace MiniJSON { public class Placeholder {} }
