/*
 * Empty response model; it carries only what BaseModel provides.
 */
using UnityEngine;
using Drarivan.Networking;

public class MissionUpdateRecvModel : BaseModel<MissionUpdateRecvModel>
{
}
