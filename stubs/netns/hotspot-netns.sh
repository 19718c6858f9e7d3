#!/bin/bash
# Stand-in for the hotspot PC's two network cards (011_RaldeZa): network namespaces joined by veth pairs.
#   $NS        : the service's namespace. Each card is split as the NDIS filter driver (stubs/Ndis) splits it:
#                the TAP device carries the card's name, address and MAC for the host stack (lan0 192.168.77.2/24,
#                wlan0 10.0.0.1/24), the veth end <name>w (lan0w, wlan0w: no address, promiscuous) is its wire.
#                Frames pass from one to the other only through the driver stand-in, that is through the gateway.
#                The hotspot PC routes between its cards (ip_forward 1), as the Windows host does: a routed frame
#                passes the gateway on both cards.
#   $NS-lan    : the LAN side: uplink0 192.168.77.1 (run the upstream DNS stand-in here) and 198.51.100.7, a host
#                beyond the LAN (the hotspot's default route) with a small web server on port 80
#                (its log, with the address each request came from: /tmp/$NS-lan-web.log)
#   $NS-client : a WLAN client: cl0, no address until it asks the hotspot's DHCP server
# Checksum and segmentation offloads are off on the veth pairs, so the driver stand-in reads whole frames.
# NS is $HS_NS, default "hotspot".
# Usage: hotspot-netns.sh up | down | dhcp   (dhcp: udhcpc in $NS-client; this script is its event script)
set -e
NS=${HS_NS:-hotspot}; LANNS=$NS-lan; CLNS=$NS-client

case "$1" in
up)
    ip netns add $NS; ip netns add $LANNS; ip netns add $CLNS
    ip netns exec $NS sysctl -qw net.ipv6.conf.all.disable_ipv6=1 net.ipv6.conf.default.disable_ipv6=1
    ip link add lan0w netns $NS type veth peer name uplink0 netns $LANNS
    ip link add wlan0w netns $NS type veth peer name cl0 netns $CLNS
    ip -n $NS tuntap add dev lan0 mode tap
    ip -n $NS tuntap add dev wlan0 mode tap
    ip -n $NS addr add 192.168.77.2/24 dev lan0
    ip -n $NS addr add 10.0.0.1/24 dev wlan0
    ip -n $LANNS addr add 192.168.77.1/24 dev uplink0
    ip -n $LANNS addr add 198.51.100.7/32 dev lo
    for n in $NS $LANNS $CLNS; do ip -n $n link set lo up; done
    for d in lan0 wlan0 lan0w wlan0w; do ip -n $NS link set $d up; done
    ip -n $NS link set lan0w promisc on; ip -n $NS link set wlan0w promisc on
    ip -n $LANNS link set uplink0 up; ip -n $CLNS link set cl0 up
    for nd in "$NS lan0w" "$NS wlan0w" "$LANNS uplink0" "$CLNS cl0"; do
        ip netns exec ${nd% *} ethtool -K ${nd#* } tx off tso off gso off gro off >/dev/null 2>&1
    done
    ip -n $NS route add default via 192.168.77.1
    ip netns exec $NS sysctl -qw net.ipv4.ip_forward=1
    mkdir -p /tmp/$LANNS-www
    echo "LAN web server 198.51.100.7" > /tmp/$LANNS-www/index.html
    ip netns exec $LANNS python3 -m http.server 80 --bind 198.51.100.7 --directory /tmp/$LANNS-www \
        < /dev/null > /tmp/$LANNS-web.log 2>&1 &
    # each namespace gets its own resolv.conf (ip netns exec mounts it over /etc/resolv.conf)
    mkdir -p /etc/netns/$NS /etc/netns/$LANNS /etc/netns/$CLNS
    echo "nameserver 192.168.77.1" > /etc/netns/$NS/resolv.conf
    echo "nameserver 127.0.0.1" > /etc/netns/$LANNS/resolv.conf
    echo "nameserver 10.0.0.1" > /etc/netns/$CLNS/resolv.conf
    ;;
down)
    for n in $CLNS $LANNS $NS; do
        ip netns pids $n 2>/dev/null | xargs -r kill 2>/dev/null || true
        ip netns del $n 2>/dev/null || true; rm -rf /etc/netns/$n
    done
    rm -rf /tmp/$LANNS-www
    ;;
dhcp)
    ip netns exec $CLNS udhcpc -f -q -n -t 5 -i cl0 -s "$(readlink -f "$0")"
    ;;
bound|renew)
    # udhcpc event (inside $NS-client): take the lease
    ip addr flush dev "$interface"
    ip addr add "$ip/$mask" dev "$interface"
    [ -n "$router" ] && ip route replace default via "${router%% *}" dev "$interface"
    [ -n "$dns" ] && echo "nameserver ${dns%% *}" > /etc/netns/$CLNS/resolv.conf
    echo "lease $ip/$mask router $router dns $dns"
    ;;
deconfig|leasefail|nak)
    ;;
*)
    echo "usage: $0 up|down|dhcp" >&2; exit 1
    ;;
esac
