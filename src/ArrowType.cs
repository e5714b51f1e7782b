/// <summary>
/// Values count up from zero, so default(ArrowType) is normal, never none.
/// </summary>
public enum ArrowType
{
    normal,               //arrow displayed and cursor
    fire,                 //arrow displayed and cursor
    frost,                //arrow displayed and cursor
    lightning,            //arrow displayed and cursor
    volley,               //cursor
    pandamonium,          //no arrow, no cursor
    none                  //no arrow, no cursor
}
