/*
 * ScriptableObject asset with app settings, a build name and a list of build scene strings.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "TemplateProject/Settings/Build")]
public class Build : ScriptableObject
{
    [Header("App Settings")]
    public Omega.Settings.AppSettings Settings;

    [Header("Build")]
    public string BuildName;
    
    public string[] BuildScenes;
}
