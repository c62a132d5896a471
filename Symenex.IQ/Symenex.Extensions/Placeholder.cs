namespace Symenex.Extensions { internal class Placeholder { } }
