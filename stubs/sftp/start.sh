#!/usr/bin/env bash
# Stand-in for the media SFTP server: Debian's sshd (package openssh-server) on 127.0.0.1 port 22,
# with its own config and host key in a temp folder, password login and internal-sftp only.
# It creates the user when missing and points its home at the folder of media files.
#   usage: start.sh USER PASSWORD HOME    (as root; USER a valid lower-case Unix name)
set -euo pipefail
user=$1 password=$2 home=$3
dir=${VALNEZA_SFTP_DIR:-/tmp/valneza-sftp}
mkdir -p "$dir" "$home" /run/sshd

id -u "$user" >/dev/null 2>&1 || useradd -M -s /usr/sbin/nologin "$user"
usermod -d "$home" "$user"
echo "$user:$password" | chpasswd
chown "$user" "$home"

if [ -f "$dir/sshd.pid" ] && kill -0 "$(cat "$dir/sshd.pid")" 2>/dev/null; then
  exit 0   # already serving; sshd reads the user's home at each login
fi
[ -f "$dir/host_key" ] || ssh-keygen -q -t ed25519 -N '' -f "$dir/host_key"
cat > "$dir/sshd_config" <<CFG
ListenAddress 127.0.0.1
Port 22
HostKey $dir/host_key
PidFile $dir/sshd.pid
UsePAM no
PermitRootLogin no
PubkeyAuthentication no
PasswordAuthentication yes
KbdInteractiveAuthentication no
Subsystem sftp internal-sftp
ForceCommand internal-sftp
CFG
/usr/sbin/sshd -f "$dir/sshd_config" -E "$dir/sshd.log"
for _ in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/22) 2>/dev/null && exit 0
  sleep 0.1
done
echo "sftp stand-in: sshd did not start, see $dir/sshd.log" >&2
exit 1
