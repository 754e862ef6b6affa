namespace Smooth { }
