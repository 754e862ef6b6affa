// All the types of monuments in the monument
// doctrines have a monument type
public enum MonumentType {
    TheImmortal,      // Long life
    TheConviction,    // Praising faith
    TheTimeless,      // Religious believes do not dissappear when god is absent
    TheSurge,	      // Birth rate going up
    TheFertile,       // Plant and animal growth
    TheProvider       // Gathering food
}
