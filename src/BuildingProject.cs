using System;
using ProtoBuf;

/// <summary>
/// Something a city builds by paying resources: each resource has a cost and a debt (what is still
/// owed). Once nothing is owed the project is complete, and completion is reported once.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
[ProtoInclude(10, typeof(MonumentProject))]
public class BuildingProject
{
    [ProtoMember(1)]
    private ProtoWrap.Dictionary<Resource, int> costs = new ProtoWrap.Dictionary<Resource, int>();

    [ProtoMember(2)]
    private ProtoWrap.Dictionary<Resource, int> debts = new ProtoWrap.Dictionary<Resource, int>();

    [ProtoMember(3)]
    public ConstructionSite constructionSite;

    public event Action onProjectComplete = () => { };

    public bool IsComplete
    {
        get
        {
            foreach (var debt in debts.Values)
            {
                if (debt > 0) return false;
            }
            return true;
        }
    }

    public void AddResourceCost(Resource resource, int amount)
    {
        costs[resource] = GetCostByResource(resource) + amount;
        debts[resource] = GetDebtByResource(resource) + amount;
    }

    public void ClearAllCosts()
    {
        costs.Clear();
        debts.Clear();
    }

    public int GetCostByResource(Resource resource)
    {
        int cost;
        return costs.TryGetValue(resource, out cost) ? cost : 0;
    }

    public int GetDebtByResource(Resource resource)
    {
        int debt;
        return debts.TryGetValue(resource, out debt) ? debt : 0;
    }

    /// <summary>
    /// Pays up to workSize of the resource's debt. Returns true once nothing of that resource is
    /// owed; completing the whole project calls OnComplete and onProjectComplete.
    /// </summary>
    public bool Work(Resource resource, int workSize)
    {
        int debt = GetDebtByResource(resource);
        if (debt > 0)
        {
            debts[resource] = Math.Max(0, debt - workSize);
            if (IsComplete)
            {
                OnComplete();
                onProjectComplete();
            }
        }
        return GetDebtByResource(resource) == 0;
    }

    protected virtual void OnComplete()
    {
    }
}
