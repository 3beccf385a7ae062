using System;

partial class EnvLightManager : KL_Script
{
    void LetThereBeLight() { } //TMPSTUB
}
