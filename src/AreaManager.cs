using System;
using UnityEngine;

/// <summary>
/// Tracks which configured area the local player is in and shows an announcement when it changes.
/// </summary>
public class AreaManager : Singleton<AreaManager>
{
    [Header("References")]
    [SerializeField] private GameObject _areaAnnouncementPrefab;
    [SerializeField] private Transform _areaAnnouncementMountPoint;
    
    [Header("Layer Settings")]
    [SerializeField] private LayerMask _areaBoundaryLayer;

    [Header("Area Settings")]
    [SerializeField] private Area[] _areas;
    [Serializable] 
    public struct Area
    {
        public string areaName;
        public bool isPVP;
        public Collider2D boundary;
    }
    
    // Current area tracking
    private Area? _currentArea;
    private AreaAnnouncement _activeAnnouncement;
    
    // Events
    public event Action<Area> OnAreaChanged;
    
    public Area? CurrentArea => _currentArea;
    
    /// <summary>
    /// Called by Player when it detects a boundary collider trigger
    /// </summary>
    public bool IsAreaBoundary(Collider2D collider)
    {
        if (collider == null)
            return false;
        
        // Check if collider is on the Area Boundary layer
        return (_areaBoundaryLayer.value & (1 << collider.gameObject.layer)) != 0;
    }
    
    /// <summary>
    /// Called by Player when it enters a new area boundary
    /// </summary>
    public void OnBoundaryEntered(Collider2D boundaryCollider)
    {
        if (boundaryCollider == null)
            return;
        
        // Areas are matched by collider reference. If several entries share one collider, the
        // first in the array wins; an unlisted collider is ignored.
        Area? newArea = FindAreaByBoundary(boundaryCollider);
        if (newArea == null)
            return;
        
        // Only trigger if entering a different area
        if (!IsCurrentArea(newArea.Value))
        {
            SetCurrentArea(newArea.Value);
        }
    }
    
    /// <summary>
    /// Check if a boundary collider is a PVP area
    /// </summary>
    public bool IsPVPArea(Collider2D collider)
    {
        var area = FindAreaByBoundary(collider);
        return area != null && area.Value.isPVP;
    }
    
    /// <summary>
    /// Find area by its boundary collider
    /// </summary>
    private Area? FindAreaByBoundary(Collider2D boundary)
    {
        foreach (var area in _areas)
        {
            if (area.boundary == boundary)
                return area;
        }
        return null;
    }
    
    /// <summary>
    /// Check if the given area is the current area
    /// </summary>
    private bool IsCurrentArea(Area area)
    {
        if (_currentArea == null)
            return false;
        
        return _currentArea.Value.boundary == area.boundary;
    }
    
    /// <summary>
    /// Set new current area and show announcement
    /// </summary>
    private void SetCurrentArea(Area newArea)
    {
        _currentArea = newArea;
        
        // Show UI announcement
        ShowAreaAnnouncement(newArea);
        
        // Trigger event for other systems
        OnAreaChanged?.Invoke(newArea);
    }
    
    /// <summary>
    /// Spawn and show area announcement UI
    /// </summary>
    private void ShowAreaAnnouncement(Area area)
    {
        // Clean up previous announcement if exists
        if (_activeAnnouncement != null)
        {
            Destroy(_activeAnnouncement.gameObject);
        }
        
        if (_areaAnnouncementPrefab == null)
        {
            Debug.LogWarning("AreaManager: Area announcement prefab is not assigned.");
            return;
        }
        
        // Instantiate announcement
        Transform parent = _areaAnnouncementMountPoint != null ? _areaAnnouncementMountPoint : transform;
        GameObject announcementObj = Instantiate(_areaAnnouncementPrefab, parent);
        
        _activeAnnouncement = announcementObj.GetComponent<AreaAnnouncement>();
        if (_activeAnnouncement != null)
        {
            _activeAnnouncement.Initialize(area.areaName, area.isPVP);
        }
        else
        {
            // The instance is destroyed so no blank announcement is left under the parent.
            Debug.LogError("AreaManager: Area announcement prefab is missing AreaAnnouncement component.");
            Destroy(announcementObj);
        }
    }

    public void ClearCurrentArea()
    {
        _currentArea = null;
    }
    
}
