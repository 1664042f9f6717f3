using UnityEngine;
public static class Messenger {}
public abstract class StructureGeneratorComponent : MonoBehaviour {protected virtual IStructure OnGenerateStructureData(GameObject a, StructureOrientation b, IStructurePrebuildData c){return null;} public IStructure Structure{get;protected set;} protected virtual void OnDestroy(){}}
public abstract class StructureGeneratorComponent<T> : StructureGeneratorComponent {}
public abstract class StructurePrebuildDataProviderComponent : MonoBehaviour {protected abstract IStructurePrebuildData OnGetStructurePrebuildData();}
public abstract class OrdersMenuModelProviderComponent : MonoBehaviour {protected virtual void OnStart(){}}
public class ConsciousDictionary<K,V> {}
public interface IBioLab : IStructure, IDestroyable, IDestroyed {}
public interface IGuardians : IStructure, IDestroyable, IDestroyed {}
public interface ITechLab : IStructure, IDestroyable, IDestroyed {}
