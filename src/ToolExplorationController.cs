/*
 * Uses all of BaseLevelController's level behaviour without changing any of it.
 */
using UnityEngine;

public class ToolExplorationController : BaseLevelController {

}
